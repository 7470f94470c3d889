// stu.js: the client functions of the student and teacher pages
// (stu_dj_main: showtx, djinit, save_click, handin_click, exit_click and the timer;
//  stu_jglist: ok_click; admin_cclog: writelog).

var dj_dttype = 0, dj_djid = 0, dj_xyid = 0, dj_dsty = 0, dj_cslong = 0, dj_cslong_r = 0, dj_cslong_out = 0;
var dj_timer = null, dj_handed = false;

// shows the table of one question type (tbl<tx>), hides the others; tx=0 shows all
function showtx(i, tx) {
    var tbs = document.getElementsByTagName("table");
    for (var k = 0; k < tbs.length; k++) {
        if (tbs[k].id.substring(0, 3) == "tbl") {
            tbs[k].style.display = (tx == 0 || tbs[k].id == "tbl" + tx) ? "" : "none";
        }
    }
}

// the form's fields as url-encoded text (buttons left out, so no server event is raised)
function formstr(f) {
    var s = "";
    for (var i = 0; i < f.elements.length; i++) {
        var el = f.elements[i];
        if (!el.name || el.disabled) continue;
        if (el.type == "button" || el.type == "submit" || el.type == "file" || el.type == "reset") continue;
        if ((el.type == "radio" || el.type == "checkbox") && !el.checked) continue;
        s += (s == "" ? "" : "&") + encodeURIComponent(el.name) + "=" + encodeURIComponent(el.value);
    }
    return s;
}

// posts the answer sheet back to stu_dj_main with Ajaxsend=ty and returns the answer text
// (1 save, 2 save + list of empty questions, 4 hand in (answer: score), 5 save the marking)
function djsend(ty) {
    var f = document.forms["fmain"] || document.forms[0];
    f.elements["smty"].value = "";
    var xhr = new XMLHttpRequest();
    xhr.open("POST", location.href.split("#")[0], false);
    xhr.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
    xhr.send(formstr(f) + "&Ajaxsend=" + ty);
    if (xhr.status != 200) {
        alert("出错了：" + xhr.status);
        return null;
    }
    return xhr.responseText;
}

function settopmsg(id, str) {
    try {
        window.top.topiframe.document.getElementById(id).innerHTML = str;
    } catch (e) { }
}

// called at the end of stu_dj_main: buttons by dttype (0 exam, 1 mock, 2 review, 3 practice, 4 marking), timer
function djinit(dttype, djid, xyid, dsty, cslong, cslong_r, cslong_out) {
    dj_dttype = dttype; dj_djid = djid; dj_xyid = xyid; dj_dsty = dsty;
    dj_cslong = cslong; dj_cslong_r = cslong_r; dj_cslong_out = cslong_out;
    var b1 = document.getElementById("Button1"), b2 = document.getElementById("Button2");
    var e1 = document.getElementById("btn_exit01"), e2 = document.getElementById("btn_exit02");
    if (dttype == 4) {
        b1.value = "保存评分";
        b2.style.display = "none";
        e1.style.display = "none";
    }
    else {
        e2.style.display = "none";
        if (dttype != 0 && dttype != 1) {
            b1.style.display = "none";
            b2.style.display = "none";
        }
    }
    if ((dttype == 0 || dttype == 1) && dsty > 0 && cslong > 0) {
        showtimer();
        dj_timer = setInterval(showtimer, 1000);
    }
}

// remaining time in the top frame; at 0 the sheet is handed in
function showtimer() {
    if (dj_cslong_r <= 0) {
        clearInterval(dj_timer);
        settopmsg("topmsg_timer", "考试时间到");
        if (!dj_handed) {
            alert("考试时间到，系统自动交卷。");
            handin();
        }
        return;
    }
    var m = Math.floor(dj_cslong_r / 60), s = dj_cslong_r % 60;
    settopmsg("topmsg_timer", "剩余时间 " + m + ":" + (s < 10 ? "0" : "") + s);
    dj_cslong_r--;
}

// Button1: save the answers (marking: save the scores)
function save_click() {
    var str = djsend(dj_dttype == 4 ? 5 : 1);
    if (str != null) alert(dj_dttype == 4 ? "评分已保存" : str);
    return false;
}

// Button2: hand in after showing the empty questions
function handin_click() {
    if (dj_dsty > 0 && dj_cslong_out > 0 && dj_cslong - dj_cslong_r < dj_cslong_out) {
        alert("开考 " + Math.round(dj_cslong_out / 60) + " 分钟后才能交卷。");
        return false;
    }
    var str = djsend(2);
    if (str == null) return false;
    if (!confirm(str + "确定交卷吗？")) return false;
    handin();
    return false;
}

function handin() {
    var cj = djsend(4);
    if (cj == null) return;
    dj_handed = true;
    clearInterval(dj_timer);
    settopmsg("topmsg_timer", "");
    location.href = "stu_msg.aspx?djid=" + dj_djid + "&xyid=" + dj_xyid + "&dttype=" + dj_dttype + "&cj=" + encodeURIComponent(cj);
}

// btn_exit01/btn_exit02 (the server adds: this.form.target='';return exit_click();)
function exit_click() {
    if (dj_dttype == 0 || dj_dttype == 1) {
        if (!confirm("确定退出吗？（答案将先保存）")) return false;
        djsend(1);
    }
    var f = document.forms["fmain"] || document.forms[0];
    f.elements["smty"].value = "exit_1";
    clearInterval(dj_timer);
    return true;
}

// stu_jglist btn_ok: a structure must be chosen, and one that is open
function ok_click() {
    var rds = document.getElementsByName("RadioVal");
    for (var i = 0; i < rds.length; i++) {
        if (rds[i].checked) {
            var btn = rds[i].parentNode.parentNode.getElementsByTagName("input");
            for (var k = 0; k < btn.length; k++) {
                if (btn[k].type == "submit" && btn[k].disabled) {
                    alert("此试题结构不可选");
                    return false;
                }
            }
            return true;
        }
    }
    alert("请选择试题结构");
    return false;
}

// admin_cclog: a clicked item of radlSex is added to the record in TextArea1
function writelog(el) {
    var rd = el.tagName == "INPUT" ? el : el.getElementsByTagName("input")[0];
    var ta = document.getElementById("TextArea1");
    var d = new Date();
    var tm = d.getHours() + ":" + (d.getMinutes() < 10 ? "0" : "") + d.getMinutes();
    ta.value = ta.value + (ta.value == "" ? "" : "\r\n") + tm + " " + rd.value;
}
