// 后台内页：链接与框架校验
function igoto() {
}

function iurl(url) {
    window.location.href = url;
}

function itip(msg, url) {
    if (confirm(msg)) {
        window.location.href = url;
    }
}

// 校验是否在本次登录的框架内打开
(function () {
    var x = new XMLHttpRequest();
    x.open('GET', '/common/sysUrl.aspx?id=' + Math.random() + '&sUrl=' + encodeURIComponent(parent.location.href), true);
    x.onreadystatechange = function () {
        if (x.readyState == 4 && x.responseText.indexOf('security error') > -1) {
            top.location.href = '/admin/Default.aspx';
        }
    };
    x.send();
})();
