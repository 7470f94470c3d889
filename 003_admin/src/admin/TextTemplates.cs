/*
 * Builds the controls that ASP.NET data controls place into template fields at run time.
 * GridViewTextTemplate picks controls for a grid header cell or data cell from the row type and a
 * numeric mode. DetailsTextTemplate picks an editor for one details field from an integer type and
 * fills it with the field's current value. Both classes take all their settings in the constructor
 * and only read them when the framework calls InstantiateIn on a container. Many of the generated
 * controls call page-side JavaScript functions through onclick or onchange strings, passing the
 * control ID so the script can find the rendered element.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using System.Drawing.Imaging;

/// <summary>
///DetailsTextTemplate 的摘要说明
/// GridViewTextTemplate XP赋值
/// DetailsTextTemplate 编辑XP赋值
/// </summary>


public class GridViewTextTemplate : System.Web.UI.ITemplate
{

    //构造函数已进行初始化 此处不用进行初始化
    private DataControlRowType templateType;
    /// <summary>
    /// Used as the header Literal's text and as the data-row button's caption.
    /// </summary>
    private string columnName;
    private string cId;//列名
    /// <summary>
    /// Compared exactly, so 3.1 selects its own header case. Any value above 3, including 3.1 and
    /// 4, also adds the header Literal.
    /// </summary>
    private double Headertype;//0 仅仅显示数据 1 存在控件 3 表头checkbox
    private System.Collections.ArrayList HList;//列表选项集  4下拉列表

    public GridViewTextTemplate(DataControlRowType type, string colname, string controlId, double Headerty, System.Collections.ArrayList HeaderList)
    {
        //初始化列
        this.templateType = type;
        this.columnName = colname;
        this.cId = controlId;
        this.Headertype = Headerty;
        this.HList = HeaderList;
    }
    /// <summary>
    /// The branches below are separate ifs rather than else-ifs, so one mode can add several
    /// controls. For example, Headertype 4 in a header gives a Literal with columnName followed by
    /// a DropDownList.
    /// </summary>
    public void InstantiateIn(System.Web.UI.Control container)
    {

        switch (templateType)
        {
            case DataControlRowType.Header:
                if (Headertype == 3)
                {
                    CheckBox ck = new CheckBox();
                    ck.Width = 15;
                    ck.Style.Value = "Width:15px";
                    ck.ID = cId;
                    container.Controls.Add(ck);
                }
                // Uses a plain HTML checkbox with the fixed ID "tck" and carries cId in its value
                // rather than its ID, so client script reads the value to learn which column it
                // belongs to.
                if (Headertype == 3.1)
                {
                    HtmlInputCheckBox ck = new HtmlInputCheckBox();
                    ck.Style.Value = "Width:15px";
                    ck.ID = "tck";
                    ck.Value = cId;                  
                    container.Controls.Add(ck);

                }

                // Reached by 3.1 and 4 as well as any other value above 3, so those modes show the
                // caption next to their control.
                if (Headertype > 3)
                {
                    Literal lt = new Literal();
                    lt.ID = cId;
                    lt.Text = columnName;
                    container.Controls.Add(lt);
                }

                // The list items are the ToString values of HList's entries. On change, cId is
                // passed to the page script so it knows which column's filter changed.
                if (Headertype == 4)
                {
                    DropDownList ddl = new DropDownList();
                    ddl.DataSource = HList;
                    ddl.DataBind();
                    ddl.Attributes.Add("onchange", "myddl_change('" + cId + "')");
                    ddl.Width = 15;
                    container.Controls.Add(ddl);
                }
                break;
            case DataControlRowType.DataRow:
                // Mode 0 exits the case here, so a value-only cell never gets the button or
                // checkbox added below.
                if (Headertype == 0)
                {
                    Label lb = new Label();
                    lb.ID = cId;
                    // The text is filled only when the row data-binds, because the row's DataItem
                    // does not exist when the template is instantiated.
                    lb.DataBinding += new EventHandler(this.LabelDataBinding);
                    container.Controls.Add(lb);
                    break;
                }

                if (Headertype == 2)
                {
                    Button btn1 = new Button();
                    btn1.Text = columnName;
                    btn1.Style.Value = "Width:60px";
                    // The "Select" command name makes the GridView treat a click as selecting that
                    // row.
                    btn1.CommandName = "Select";
                    container.Controls.Add(btn1);
                }

                if (Headertype == 3)
                {
                    CheckBox ck = new CheckBox();
                    ck.Width = 15;
                    ck.Style.Value = "Width:15px";
                    // Every row uses the same ID "ckb". Each GridViewRow is its own naming
                    // container, so page code can look up "ckb" row by row without clashes.
                    ck.ID = "ckb";
                    container.Controls.Add(ck);
                }
                break;
            case DataControlRowType.Footer:
                break;
        }
    }

    private void TextBoxDataBinding(System.Object sender, System.EventArgs e)
    {
        TextBox tb1 = ((TextBox)sender);
        GridViewRow row = (GridViewRow)tb1.NamingContainer;
        tb1.Text = DataBinder.Eval(row.DataItem, this.cId).ToString();
    }
    /// <summary>
    /// The label's NamingContainer is the GridViewRow, and the bound row's field named cId supplies
    /// the text.
    /// </summary>
    private void LabelDataBinding(System.Object sender, System.EventArgs e)
    {
        Label l1 = ((Label)sender);
        GridViewRow row = (GridViewRow)l1.NamingContainer;
        l1.Text = DataBinder.Eval(row.DataItem, this.cId).ToString();
    }
    private void DropDownListDataBinding(System.Object sender, System.EventArgs e)
    {
        DropDownList ddl1 = ((DropDownList)sender);
        GridViewRow row = (GridViewRow)ddl1.NamingContainer;
        ddl1.Text = DataBinder.Eval(row.DataItem, this.cId).ToString();
    }
}

/// <summary>
/// Builds the editor for one field. templateType chooses the control set; unlisted values fall
/// through to a single-line text box.
/// </summary>
public class DetailsTextTemplate : System.Web.UI.ITemplate
{

    //构造函数已进行初始化 此处不用进行初始化
    private string cId;//列名
    private string comstr;//自动验证
    /// <summary>
    /// The field's current value. Every type except 1 calls ToString on it, so it must be non-null
    /// for those types.
    /// </summary>
    private object inputnr;
    private int templateType;
    /// <summary>
    /// Position to preselect in the list built from ddldt; it only matters for type 1.
    /// </summary>
    private int ddlindex;
    /// <summary>
    /// Column 0 supplies each item's value and column 1 its display text, so the table needs at
    /// least two columns for type 1.
    /// </summary>
    private DataTable ddldt;//列表选项集
    public DetailsTextTemplate(int type, string controlId, Object nr, DataTable ddl_dt, int ddl_index, string com_str=null)
    {
        //初始化列
        this.templateType = type;
        this.inputnr = nr;
        this.cId = controlId;
        this.ddldt = ddl_dt;
        this.ddlindex = ddl_index;

        this.comstr = com_str;
    }
    public void InstantiateIn(System.Web.UI.Control container)
    {
        HtmlInputButton btn1;
        switch (templateType)
        {
            case 0:
                Label lb = new Label();
                lb.ID = cId;
                lb.Text = inputnr.ToString();
                container.Controls.Add(lb);
                break;
            case 1:
                DropDownList ddl = new DropDownList();
                ddl.DataSource = ddldt;
                ddl.DataValueField = ddldt.Columns[0].ColumnName;
                ddl.DataTextField = ddldt.Columns[1].ColumnName;
                ddl.DataBind();
                // Applied after DataBind, so that the items the index refers to already exist.
                ddl.SelectedIndex = ddlindex;

                ddl.ID = cId;
                container.Controls.Add(ddl);
                break;
            case 2:
                TextBox tb0 = new TextBox();
                tb0.Style.Value = "Width:90%";
                tb0.ID = cId;
                tb0.Text = inputnr.ToString();
                container.Controls.Add(tb0);

                // The "button" type renders a non-submitting input, so a click only runs the
                // script and causes no postback.
                btn1 = new HtmlInputButton("button");
                btn1.Value = "选择";
                btn1.ID = cId + "_B";
                btn1.Style.Value = "Width:60px";
                // Passes both the text box ID and comstr to the tree picker script, which writes
                // the chosen value back into the box with that ID.
                btn1.Attributes.Add("onclick", "treeshow('" + cId + "','" + comstr + "')");
                container.Controls.Add(btn1);
                break;
            case 3://图片--------------
                TextBox tb = new TextBox();
                tb.Style.Value = "Width:45%";
                tb.ID = cId;
                tb.Text = inputnr.ToString();
                container.Controls.Add(tb);

                HtmlInputFile hf1 = new HtmlInputFile();
                hf1.ID = cId + "_img";
                hf1.Style.Value = "Width:45%";
                container.Controls.Add(hf1);

                btn1 = new HtmlInputButton("button");
                btn1.Value = "上传";
                btn1.Style.Value = "Width:60px";
                // The script gets the file input's rendered client ID. This assumes the control
                // sits inside a container whose client prefix is "DetailsView1_", giving IDs like
                // "DetailsView1_X_img" for a field with ID X.
                btn1.Attributes.Add("onclick", "excommand_imgup('DetailsView1_" + cId + "_img','" + cId + "')");
                container.Controls.Add(btn1);
                break;
            case 4://附件--------------
                TextBox tb1 = new TextBox();
                tb1.Style.Value = "Width:45%";
                tb1.ID = cId;
                tb1.Text = inputnr.ToString();
                container.Controls.Add(tb1);

                HtmlInputFile hf2 = new HtmlInputFile();
                // Same layout as type 3 but with the suffix "_pic"; both call the same upload
                // script, which is told the file input ID and the target text box ID.
                hf2.ID = cId + "_pic";
                hf2.Style.Value = "Width:45%";
                container.Controls.Add(hf2);

                btn1 = new HtmlInputButton("button");
                btn1.Value = "上传";
                btn1.Style.Value = "Width:60px";
                btn1.Attributes.Add("onclick", "excommand_imgup('DetailsView1_" + cId + "_pic','" + cId + "')");
                container.Controls.Add(btn1);
                break;
            case 5://备选项1-6----------------
                TextBox tb2 = new TextBox();
                tb2.Style.Value = "Width:90%";
                tb2.ID = cId;
                tb2.Text = inputnr.ToString();
                container.Controls.Add(tb2);

                btn1 = new HtmlInputButton();
                btn1.Value = "确定";
                btn1.ID = cId + "_B";
                btn1.Style.Value = "Width:56px";
                // The command name sent to the AJAX handler is "cmd_" plus the field ID, and the
                // second argument is the confirmation prompt text.
                btn1.Attributes.Add("onclick", "ajaxcmd('cmd_"+cId+"','确定吗')");
                container.Controls.Add(btn1);
                break;
            case 6://复文本
                TextBox tb3 = new TextBox();
                tb3.Style.Value = "Width:90%";
                tb3.ID = cId;
                tb3.Text = inputnr.ToString();
                container.Controls.Add(tb3);

                btn1 = new HtmlInputButton();
                btn1.Value = "确定";
                btn1.ID = cId + "_B";
                btn1.Style.Value = "Width:56px";
                btn1.Attributes.Add("onclick", "excommand('" + cId + "')");
                container.Controls.Add(btn1);
                break;
            case 7://抽题--------------
                TextBox tb4 = new TextBox();
                tb4.Style.Value = "Width:80%";
                tb4.ID = cId;
                tb4.Text = inputnr.ToString() + (inputnr.ToString().IndexOf("　") < 0 ? "　" : "");
                container.Controls.Add(tb4);

                btn1 = new HtmlInputButton();
                btn1.Value = "抽题";
                btn1.ID = cId + "_B01";
                btn1.Style.Value = "Width:56px";
                // The "01" and "02" suffixes on the command name let the server tell the draw
                // action from the clear action for the same field.
                btn1.Attributes.Add("onclick", "ajaxcmd('" + cId + "01','确定抽题吗')");
                container.Controls.Add(btn1);

                btn1 = new HtmlInputButton();
                btn1.Value = "清除";
                btn1.ID = cId + "_B02";
                btn1.Style.Value = "Width:56px";
                btn1.Attributes.Add("onclick", "ajaxcmd('" + cId + "02','确定清除吗')");
                container.Controls.Add(btn1);
                break;
            case 8:
                TextBox tb5 = new TextBox();
                tb5.Style.Value = "Width:100%";
                tb5.ID = cId;
                // Slashes become dashes, so "a/b/c" is shown as "a-b-c" before the date/time
                // picker script attached below takes over.
                tb5.Text = inputnr.ToString().Replace("/", "-");
                tb5.Attributes.Add("onclick", "setDayHM(this)");
                container.Controls.Add(tb5);
                break;
            default://单行文本框
                TextBox tb00 = new TextBox();
                tb00.Style.Value = "Width:90%";
                tb00.ID = cId;
                tb00.Text = inputnr.ToString();
                container.Controls.Add(tb00);
                break;
        }
    }
}
