//链接占位
function igoto() { }
//转到地址
function iurl(url) { if (url) window.location.href = url; }
//确认后转到地址
function itip(msg, url) { if (confirm(msg)) window.location.href = url; }
