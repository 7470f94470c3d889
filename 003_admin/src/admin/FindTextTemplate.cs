/*
 * Builds the control for one templated cell. Type 1 gets a drop-down list bound to a DataTable
 * with a preset selection, and any other type gets a text box prefilled with a value. Both are
 * given the caller-supplied ID so they can be found in the container later.
 */
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

public class FindTextTemplate : ITemplate
{
    private string cId;
    private string comstr;
    private object inputnr;
    private int templateType;
    private int ddlindex;
    private DataTable ddldt;

    public FindTextTemplate(int type, string controlId, object nr, DataTable ddl_dt, int ddl_index, string com_str)
    {
        templateType = type;
        inputnr = nr;
        cId = controlId;
        ddldt = ddl_dt;
        ddlindex = ddl_index;
        comstr = com_str;
    }

    public void InstantiateIn(Control container)
    {
        if (templateType == 1)
        {
            DropDownList ddl = new DropDownList();
            ddl.DataSource = ddldt;
            // Column 0 supplies each item's value and column 1 its shown text, so the table needs
            // at least two columns.
            ddl.DataValueField = ddldt.Columns[0].ColumnName;
            ddl.DataTextField = ddldt.Columns[1].ColumnName;
            ddl.DataBind();
            // The index is set after DataBind, once items exist, and must fall within the bound
            // item count.
            ddl.SelectedIndex = ddlindex;
            ddl.ID = cId;
            container.Controls.Add(ddl);
            return;
        }

        TextBox tb = new TextBox();
        tb.Style.Value = "Width:90%";
        tb.ID = cId;
        // inputnr must be non-null here, because ToString is called on it directly.
        tb.Text = inputnr.ToString();
        container.Controls.Add(tb);
    }
}
