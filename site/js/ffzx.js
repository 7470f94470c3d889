// ffzx.js: the client functions that the pages and the server-written script call
// (ajaxcmd, excommand, excommand_imgup, RowClick, myddl_change, treeshow, setDayHM, tree_ckb,
//  showsubmenu, main_iframe1_ck).

var t;          // row colour kept by the grids' onMouseOver/onMouseOut
var treefield;  // DetailsView1 field that the tree window writes back into (treeshow)

function ff_form(d) {
    d = d || document;
    return d.forms["fmain"] || d.forms[0];
}

// sets a field of the form, making a hidden input when the page has none of that name
function ff_setval(f, name, val) {
    var el = f.elements[name];
    if (!el) {
        el = f.ownerDocument.createElement("input");
        el.type = "hidden";
        el.name = name;
        f.appendChild(el);
    }
    if (el.length && !el.type) el = el[0];
    el.value = val;
}

function ff_url(cmd) {
    var url = location.href.split("#")[0];
    return url + (url.indexOf("?") < 0 ? "?" : "&") + "Ajaxsend=" + encodeURIComponent(cmd);
}

// answer of an Ajaxsend request: top:<url> / url:<url> / text
function ajaxback(str) {
    str = (str || "").replace(/<script[\s\S]*?<\/script>/gi, "");  // progress calls written for ProgressBar.aspx
    if (str.substring(0, 4) == "top:") {
        top.location.href = str.substring(4).replace(/\\/g, "/");
    }
    else if (str.substring(0, 4) == "url:") {
        window.location.href = str.substring(4).replace(/\\/g, "/");
    }
    else if (str != "") {
        alert(str);
    }
}

// sends Ajaxsend=cmd (with the fields of the form) to the current page
function ajaxcmd(cmd, msg) {
    if (msg && !confirm(msg)) return false;
    var f = ff_form();
    var url = ff_url(cmd);
    var hasfile = false;
    if (f) {
        for (var i = 0; i < f.elements.length; i++) {
            if (f.elements[i].type == "file" && f.elements[i].value != "") hasfile = true;
        }
    }
    if (f && hasfile && document.getElementById("msg_iframe")) {
        // file upload: the answer (progress page) is shown in the page's msg_iframe
        var oldaction = f.action, oldtarget = f.target, oldenctype = f.enctype;
        document.getElementById("msg_iframe").style.display = "";
        f.action = url;
        f.target = "msg_iframe";
        f.enctype = "multipart/form-data";
        f.submit();
        f.action = oldaction;
        f.target = oldtarget;
        f.enctype = oldenctype;
        return false;
    }
    var xhr = new XMLHttpRequest();
    xhr.open(f ? "POST" : "GET", url, true);
    xhr.onreadystatechange = function () {
        if (xhr.readyState == 4) {
            if (xhr.status == 200) ajaxback(xhr.responseText);
            else alert("出错了：" + xhr.status);
        }
    };
    // url-encoded unless a file goes with it (Mono reads multipart field names byte by byte)
    xhr.send(f ? (hasfile ? new FormData(f) : new URLSearchParams(new FormData(f))) : null);
    return false;
}

// posts the page with smty=excmd_<cmd> through its excmd button
// (a page without excmd, e.g. the menu, works on the page in mainiframe1)
function excommand(cmd, msg) {
    if (msg && !confirm(msg)) return false;
    var d = document;
    if (!d.getElementById("excmd") && window.parent && window.parent.mainiframe1) d = window.parent.mainiframe1.document;
    var f = ff_form(d);
    ff_setval(f, "smty", "excmd_" + cmd);
    d.getElementById("excmd").click();
    return false;
}

// upload of a picture/attachment field: the form posts the file with smty=excmd_<field>_<input id>
function excommand_imgup(id, field) {
    var el = document.getElementById(id);
    if (el && el.value == "") {
        alert("请先选择文件");
        return false;
    }
    var f = ff_form();
    f.enctype = "multipart/form-data";
    return excommand(field + "_" + id);
}

// grid row click: keeps page, row, page size (and djid) for the next request
function RowClick(page, row, pagesize, djid) {
    var f = ff_form();
    ff_setval(f, "gvpage", page);
    ff_setval(f, "gvindex", row);
    ff_setval(f, "pagesize", pagesize);
    if (djid != undefined) ff_setval(f, "djid", djid);
    var i = 0, r;
    while ((r = document.getElementById("Select$" + i)) != null) {
        r.style.backgroundColor = "";
        i++;
    }
    r = document.getElementById("Select$" + row);
    if (r) r.style.backgroundColor = "yellow";
}

// filter list in a grid header: posts smty (smt) = myddl_<index>_<field>
function myddl_change(id) {
    var f = ff_form();
    ff_setval(f, "smty", "myddl_" + id);
    if (f.elements["smt"]) ff_setval(f, "smt", "myddl_" + id);
    f.submit();
}

// choose a value from a tree (admin_tree.aspx ... inputtype=3) for DetailsView1$<field>
function treeshow(field, url) {
    treefield = field;
    window.open(url, "treewin", "width=420,height=520,scrollbars=yes,resizable=yes");
}

// called in the tree window: writes the value back into the opener's field
function tree_back(val) {
    var w = window.opener;
    if (w && !w.closed && w.treefield) {
        var el = w.document.getElementsByName("DetailsView1$" + w.treefield)[0];
        if (el) el.value = val;
    }
    window.close();
}

// checkbox tree (treemode=4): the checked codes and names go to fmain.treenode/treenodetext
function tree_ckb() {
    var f = ff_form();
    var cks = document.querySelectorAll("input[id=treeckb]");
    var v = "", s = "";
    for (var i = 0; i < cks.length; i++) {
        if (cks[i].checked) {
            v += (v == "" ? "" : ",") + cks[i].value;
            var sp = cks[i].nextSibling;
            s += (s == "" ? "" : ",") + (sp ? sp.textContent : "");
        }
    }
    ff_setval(f, "treenode", v);
    ff_setval(f, "treenodetext", s);
}

// date box: typed by hand (yyyy-MM-dd HH:mm)
function setDayHM(el) {
}

// menu group
function showsubmenu(i) {
    var dd = document.getElementById("Dd" + i);
    if (dd) dd.style.display = dd.style.display == "none" ? "" : "none";
}

// frame page (admin_index ...): 0 shows main_iframe1 and hides main_iframe2, 1 the other way
function main_iframe1_ck(n) {
    var d = document;
    if (!d.getElementById("main_iframe1") && window.parent) d = window.parent.document;
    var m1 = d.getElementById("main_iframe1"), m2 = d.getElementById("main_iframe2");
    if (m1) m1.style.display = n == 0 ? "" : "none";
    if (m2) m2.style.display = n == 0 ? "none" : "";
    return true;
}
