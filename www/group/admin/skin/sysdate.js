// 今天的日期
(function () {
    var d = new Date(), w = '\u65e5\u4e00\u4e8c\u4e09\u56db\u4e94\u516d';
    document.write(d.getFullYear() + '\u5e74' + (d.getMonth() + 1) + '\u6708' + d.getDate() + '\u65e5 \u661f\u671f' + w.charAt(d.getDay()));
})();
