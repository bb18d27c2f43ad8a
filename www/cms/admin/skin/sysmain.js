//菜单链接
function mgoto() { }
//在主窗口打开
function murl(el, url) {
    document.getElementById('divMain').src = url;
    if (el && el.nodeType == 1) {
        var links = document.getElementById('LeftMenu').getElementsByTagName('a');
        for (var i = 0; i < links.length; i++) links[i].className = '';
        el.className = 'current';
    }
}
//安全验证：框架地址、在线状态
function mcheck(url) {
    $.get(url + (url.indexOf('?') < 0 ? '?' : '&') + 'id=' + Math.random(), function (r) {
        if (r != 'succeed') window.location.href = 'Default.aspx';
    });
}
$(function () {
    mcheck('../common/sysUrl.aspx?sUrl=' + encodeURIComponent(window.location.href));
    //保持在线
    setInterval(function () {
        $.get('../common/sysUpdate.aspx?id=' + Math.random(), function () { mcheck('../common/sysOnlines.aspx'); });
    }, 300000);
});
