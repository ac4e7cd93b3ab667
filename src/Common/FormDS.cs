/*
 * Defines the Form master's shape: one table, Form, keyed on FormId. The key matters because the
 * three-argument DataBase.UpdateDataset reads PrimaryKey[0] of each table to write it.
 */
using System;
using System.Data;

namespace Common
{
    /// <summary>DataSet of the Form master: table "Form".</summary>
    public class FormDS : DataSet
    {
        public FormDS()
        {
            DataTable form = Tables.Add("Form");
            form.Columns.Add("FormId", typeof(string));
            form.Columns.Add("Remark", typeof(string));
            form.Columns.Add("TNO", typeof(string));
            form.Columns.Add("R", typeof(int));
            form.Columns.Add("T", typeof(int));
            form.PrimaryKey = new DataColumn[] { form.Columns["FormId"] };
        }
    }
}
