/*
 * Catalogs this assembly's embedded scripts, stylesheets and page templates as client resources.
 * Apart from the getters that pass through to PrivobexLibCR, each getter builds a new object on
 * every call. Dependencies are passed in as other getters, so asking for one script pulls in its
 * chain: dp_tagtextbox brings DP_Component, then DP, then jqui and knockout_mapping, and through
 * that knockout. The aggregates group these into page-level sets. ValdeTorSimplePage stacks
 * PrivobexLibCR.All, AH and the standard inedojq scripts, and ValdeTorDpPage adds Knockout and DP
 * on top.
 */
using System.Linq;
using System.Reflection;

namespace Privobex.Web.ClientResources
{
    /// <summary>
    /// Defines global ClientResources used by <see cref="Privobex.Web.Controls"/>.
    /// </summary>
    public static class ValdeTorCR
    {
        /// <summary>
        /// Every resource built in this class, including the page templates and stylesheets, is
        /// tied to the assembly that declares it.
        /// </summary>
        private static readonly Assembly resourceAssembly = typeof(ValdeTorCR).Assembly;

        /// <summary>
        /// Page templates. Each access returns a new FauxMasterPageResource for the named HTML
        /// file.
        /// </summary>
        public static class FauxMasterPages
        {
            public static FauxMasterPageResource NonModalPage => new FauxMasterPageResource(resourceAssembly, "FauxMasterPages/NonModalPage.html");
            public static FauxMasterPageResource ModalPage => new FauxMasterPageResource(resourceAssembly, "FauxMasterPages/ModalPage.html");
            public static FauxMasterPageResource PopupWindowPage => new FauxMasterPageResource(resourceAssembly, "FauxMasterPages/PopupWindowPage.html");
            public static FauxMasterPageResource CloseModalPage => new FauxMasterPageResource(resourceAssembly, "FauxMasterPages/CloseModalPage.html");
        }

        /// <summary>
        /// These pass straight through to PrivobexLibCR, so both catalogs hand out the same shared
        /// resources.
        /// </summary>
        public static ClientResource inedojq_formfield
        {
            get { return PrivobexLibCR.inedojq_formfield; }
        }
        public static ClientResource jquery
        {
            get { return PrivobexLibCR.jquery; }
        }
        public static ClientResource jquery_timepicker
        {
            get { return PrivobexLibCR.jquery_timepicker; }
        }
        public static ClientResource select2
        {
            get { return PrivobexLibCR.select2; }
        }
        public static ClientResource jqui_core
        {
            get { return PrivobexLibCR.jqui_core; }
        }
        public static ClientResource jqui
        {
            // Bundles the shared core from PrivobexLibCR with this assembly's theme and override
            // stylesheets under one name. Anything that depends on jqui therefore gets both script
            // and styling.
            get { return new AggregateResource("jqui_theme", jqui_core, new StylesheetResource(resourceAssembly, "jquery-ui-1.11.4/jquery-ui.theme.min.css"), new StylesheetResource(resourceAssembly, "jquery-ui-1.11.4/jquery-ui.hacks.css")); }
        }
        public static AggregateResource ValdeTorSimplePage
        {
            get
            {
                // The simple page is all of PrivobexLibCR, plus AH, plus the standard inedojq
                // scripts.
                return new AggregateResource("ValdeTorSimplePage", PrivobexLibCR.All, AhAggregate, InedojqAggregateStandard);
            }
        }
        public static AggregateResource ValdeTorDpPage
        {
            get
            {
                // Nests the whole simple-page aggregate, so a DP page carries everything a simple
                // page does plus Knockout and the DP scripts.
                return new AggregateResource("ValdeTorDpPage", ValdeTorSimplePage, KnockoutAggregate, DPAggregateStandard);
            }
        }
        #region Editors
        /// <summary>
        /// Only this script sets CharSet, to utf-8. All the others leave it unset.
        /// </summary>
        public static ClientResource ace { get { return new JavaScriptResource(resourceAssembly, "ace/ace.js") { CharSet = "utf-8" }; } }
        #endregion

        #region AH

        public static AggregateResource AhAggregate { get { return new AggregateResource("AhAggregate", AH); } }
        public static ClientResource AH { get { return new JavaScriptResource(resourceAssembly, "AH/AH.js"); } }
        #endregion

        #region inedojq
        public static AggregateResource InedojqAggregateStandard { get { return new AggregateResource("InedojqAggregateStandard", inedojq_frameddialog, inedojq_actionhyperlink, inedojq_simplefilter); } }
        /// <summary>
        /// Depends on jqui, so including the framed dialog also brings in the jQuery UI core and
        /// its stylesheets.
        /// </summary>
        public static ClientResource inedojq_frameddialog { get { return new JavaScriptResource(resourceAssembly, "inedojq/inedojq_frameddialog.js", jquery, jqui); } }
        public static ClientResource inedojq_actionhyperlink { get { return new JavaScriptResource(resourceAssembly, "inedojq/inedojq_actionhyperlink.js", jquery); } }
        public static ClientResource inedojq_simplefilter { get { return new JavaScriptResource(resourceAssembly, "inedojq/inedojq_simplefilter.js", AH); } }
        /// <summary>
        /// Like inedojq_initmodal, this is left out of InedojqAggregateStandard. Pages must include
        /// it themselves, and doing so loads ace.
        /// </summary>
        public static ClientResource inedojq_codeeditor { get { return new JavaScriptResource(resourceAssembly, "inedojq/inedojq_codeeditor.js", jquery, ace); } }
        public static ClientResource inedojq_initmodal { get { return new JavaScriptResource(resourceAssembly, "inedojq/inedojq_initmodal.js", jquery); } }
        #endregion

        #region KO

        public static AggregateResource KnockoutAggregate
        {
            get
            {
                return new AggregateResource("KnockoutAggregate", knockout, knockout_mapping, knockout_modal, ah_koautocomplete, ah_kodragdrop);
            }
        }
        public static ClientResource knockout { get { return new JavaScriptResource(resourceAssembly, "knockout/knockout-3.3.0.min.js"); } }
        /// <summary>
        /// Needs inedojq_frameddialog, so it also pulls in jqui through that script.
        /// </summary>
        public static ClientResource knockout_modal { get { return new JavaScriptResource(resourceAssembly, "KoExtensions/knockout-modal.js", knockout, inedojq_frameddialog); } }
        public static ClientResource knockout_mapping { get { return new JavaScriptResource(resourceAssembly, "knockout/knockout.mapping-2.4.1.js", knockout); } }
        public static ClientResource ah_koautocomplete { get { return new JavaScriptResource(resourceAssembly, "AH/ko/ahautocomplete.js", knockout); } }
        public static ClientResource ah_kodragdrop { get { return new JavaScriptResource(resourceAssembly, "AH/ko/ahdragdrop.js", knockout); } }
        #endregion

        #region DP

        public static AggregateResource DPAggregateStandard
        {
            // Covers the standard DP components only. dp_otterscripteditor is not listed, so ace
            // loads only for pages that include that editor.
            get { return new AggregateResource("DPAggregateStandard", DP, DP_Component, dp_tagtextbox, dp_filter, dp_statusimg, dp_validationsummary, dp_timepicker, dp_formfield, dp_content); }
        }
        /// <summary>
        /// The root of the DP chain. Every dp_* script depends on DP_Component, which depends on
        /// DP, which needs jqui and knockout_mapping.
        /// </summary>
        public static ClientResource DP { get { return new JavaScriptResource(resourceAssembly, "DP/DP.js", jqui, knockout_mapping); } }
        public static ClientResource DP_Component { get { return new JavaScriptResource(resourceAssembly, "DP/DP.Component.js", DP); } }
        public static ClientResource dp_tagtextbox { get { return new JavaScriptResource(resourceAssembly, "DP/dp-tagtextbox.js", DP_Component, select2); } }
        public static ClientResource dp_filter { get { return new JavaScriptResource(resourceAssembly, "DP/dp-filter.js", DP_Component); } }
        public static ClientResource dp_statusimg { get { return new JavaScriptResource(resourceAssembly, "DP/dp-statusimg.js", DP_Component); } }
        public static ClientResource dp_validationsummary { get { return new JavaScriptResource(resourceAssembly, "DP/dp-validationsummary.js", DP_Component); } }
        public static ClientResource dp_timepicker { get { return new JavaScriptResource(resourceAssembly, "DP/dp-timepicker.js", jquery_timepicker, DP_Component); } }
        public static ClientResource dp_formfield { get { return new JavaScriptResource(resourceAssembly, "DP/dp-formfield.js", DP_Component, inedojq_formfield); } }
        public static ClientResource dp_content { get { return new JavaScriptResource(resourceAssembly, "DP/dp-content.js", DP_Component); } }
        public static ClientResource dp_otterscripteditor { get { return new JavaScriptResource(resourceAssembly, "DP/dp-otterscripteditor.js", ace, DP_Component); } }
        #endregion
    }
}
