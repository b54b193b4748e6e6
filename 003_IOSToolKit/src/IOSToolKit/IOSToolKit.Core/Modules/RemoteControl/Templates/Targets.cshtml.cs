using System;
using static JaldaLin.RemoteControl;

namespace JaldaLin.Modules.RemoteControl.Templates
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorTemplatePreprocessor", "16.8.0.261")]
    public class Targets : TargetsBase
    {

        public override void Execute()
        {
            WriteLiteral("<!-- targets begin -->\r\n\r\n<div");

            WriteLiteral(" class=\"container mt-4\"");

            WriteLiteral(">\r\n  <div");

            WriteLiteral(" class=\"row\"");

            WriteLiteral(">\r\n\r\n");

            foreach (var target in this.Html.GetTargets())
            {
                var colorClass = target.IsSelected ? "bg-primary" : "bg-dark";

                WriteLiteral("    <div");

                WriteAttribute("class", " class=\"", "\"", new[] { Tuple.Create("", (object)"col-6", true), Tuple.Create(" ", (object)"col-sm-4", true), Tuple.Create(" ", (object)"col-md-3", true), Tuple.Create(" ", (object)colorClass, false), Tuple.Create(" ", (object)"text-white", true), Tuple.Create(" ", (object)"m-1", true), Tuple.Create(" ", (object)"text-center", true) });

                WriteLiteral(">\r\n\r\n");

                WriteLiteral(this.Html.ApiInfoButton("target", target.NameLocalized, target.Id));

                WriteLiteral("\r\n\r\n\t  <p>\r\n\t\t<a");

                WriteAttribute("href", " href=\"", "\"", new[] { Tuple.Create("", (object)"javascript:api_targets_select('", true), Tuple.Create("", (object)target.Id, false), Tuple.Create("", (object)"');", true) });

                WriteLiteral(">\r\n\t\t<img");

                WriteAttribute("src", " src=\"", "\"", new[] { Tuple.Create("", (object)"/images/", true), Tuple.Create("", (object)target.ImageName, false) });

                WriteLiteral(" width=\"128\"");

                WriteLiteral("/>\r\n\t\t</a>\r\n\t  </p>\r\n      <h4>");

                Write(target.NameLocalized);

                WriteLiteral("</h4>\r\n    </div>\r\n");

            }

            WriteLiteral("\r\n</div>\r\n\r\n<!-- targets end -->\r\n");

        }
    }
}
