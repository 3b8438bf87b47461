/*
 * Declares the library's bundled script and stylesheet resources, each listing the resources it
 * needs, plus one aggregate of all of them.
 */
using System.Web.UI;

namespace Privobex.Web.ClientResources
{
    public static class PrivobexLibCR
    {
        private const string resources = "/resources/PrivobexLib/";
        /// <summary>
        /// Each getter builds a new instance on every read, so shared dependencies such as jquery
        /// are separate objects; the manager deduplicates by key, not by instance.
        /// </summary>
        public static ClientResource jquery
        { get { return new JavaScriptResource(resources + "jquery-1.11.3.min.js"); } }
        public static ClientResource jqui_core
        { get { return new JavaScriptResource(resources + "jquery-ui-1.11.4/jquery-ui.min.js", jquery, new StylesheetResource(resources + "jquery-ui-1.11.4/jquery-ui.min.css"), new StylesheetResource(resources + "jquery-ui-1.11.4/jquery-ui.structure.min.css")); } }
        public static ClientResource select2
        { get { return new JavaScriptResource(resources + "select2/select2.min.js", jquery, new StylesheetResource(resources + "select2/select2.css")); } }
        public static ClientResource jquery_timepicker
        { get { return new JavaScriptResource(resources + "jquery.timepicker/1.2.7/jquery.timepicker.min.js", jquery, new StylesheetResource(resources + "jquery.timepicker/1.2.7/jquery.timepicker.css")); } }
        public static ClientResource inedojq_formfield
        { get { return new JavaScriptResource(resources + "inedojq/inedojq_formfield.js", jquery, jqui_core); } }


        /// <summary>
        /// Built once during type initialization from fresh instances of each resource; it is named
        /// after the class, so its key is "PrivobexLibCR".
        /// </summary>
        public static AggregateResource All = new AggregateResource(typeof(PrivobexLibCR).Name,
            jquery, jqui_core, select2, jquery_timepicker, inedojq_formfield);
    }
}
