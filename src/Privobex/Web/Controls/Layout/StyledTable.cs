namespace Privobex.Web.Controls.Layout
{
    /// <summary>
    /// A table with the framework's standard style.
    /// </summary>
    public class StyledTable : Element
    {
        public StyledTable()
            : base("table")
        {
            // Class is assigned after the base constructor runs, so it replaces any Class value
            // set there.
            this.Class = "styled";
        }
        public StyledTable(object content)
            : base("table", content)
        {
            this.Class = "styled";
        }
        public StyledTable(params object[] content)
            : base("table", content)
        {
            this.Class = "styled";
        }
    }
}
