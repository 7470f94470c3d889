<!--<%@ Page Language="C#" %>-->
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>Progress</title>
<style type="text/css">
#ProgressBarSide { width: 300px; height: 16px; border: 1px solid #6699cc; margin: 40px auto 8px auto; }
#ProgressBar { width: 0; height: 16px; background-color: #6699cc; }
.info { text-align: center; font-size: 12px; margin: 4px; }
</style>
<script type="text/javascript">
// The import pages write this file, then call these functions while they work.
function SetPorgressBar(pos) {
    document.getElementById("ProgressBar").style.width = pos + "%";
    document.getElementById("ProgressPercent").innerHTML = pos + "%";
}
function BeginTrans(msg) {
    SetPorgressBar(0);
    document.getElementById("ProgressMsg").innerHTML = msg;
}
function EndTrans(msg) {
    SetPorgressBar(100);
    document.getElementById("ProgressMsg").innerHTML = msg;
}
function SetTimeInfo(msg) {
    document.getElementById("ProgressTime").innerHTML = msg;
}
</script>
</head>
<body>
<div id="ProgressBarSide"><div id="ProgressBar"></div></div>
<div id="ProgressPercent" class="info"></div>
<div id="ProgressMsg" class="info"></div>
<div id="ProgressTime" class="info"></div>
</body>
</html>
