// 后台公用脚本
function igoto() {}
function mgoto() {}
// 当前框架内跳转
function iurl(url) {
    if (url) { window.location.href = url; }
}
// 确认后跳转
function itip(message, url) {
    if (confirm(message)) { window.location.href = url; }
}
// 在主框架 divMain 中打开页面，并标记当前菜单
function murl(el, url) {
    var links = document.getElementById("LeftMenu") ? document.getElementById("LeftMenu").getElementsByTagName("a") : [];
    for (var i = 0; i < links.length; i++) { links[i].className = ""; }
    if (el) { el.className = "current"; }
    document.getElementById("divMain").src = url;
}
