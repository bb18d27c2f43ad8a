// 后台框架：菜单与在线状态
function mgoto() {
}

// 在右侧框架中打开页面，并高亮菜单项
function murl(el, url) {
    document.getElementById('divMain').src = url;
    if (el && el.tagName) {
        $('#LeftMenu a').removeClass('on');
        $(el).addClass('on');
    }
}

// 每60秒更新在线时间，再校验会话
setInterval(function () {
    $.get('/common/sysUpdate.aspx?id=' + Math.random(), function () {
        $.get('/common/sysOnlines.aspx?id=' + Math.random(), function (data) {
            if (data.indexOf('security error') > -1) {
                top.location.href = 'Default.aspx';
            }
        });
    });
}, 60000);
