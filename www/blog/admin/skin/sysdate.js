// 顶部日期
(function () {
    var d = new Date(), w = ["日", "一", "二", "三", "四", "五", "六"];
    document.write(d.getFullYear() + "年" + (d.getMonth() + 1) + "月" + d.getDate() + "日&nbsp;星期" + w[d.getDay()] + "&nbsp;");
})();
