using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace JaldaLin
{
    /// <summary>
    /// The Html helper of the remote control's templates: the show's targets and the API hint of an item.
    /// </summary>
    public class RemoteControlHtml
    {
        public IEnumerable<TargetDto> GetTargets()
        {
            return DataService.Instance.GetTargets().Select(target => TargetDto.FromTarget(target, SkiaTargetIcon.GetTargetImageName(target))).ToList();
        }

        public String ApiInfoButton(String api, String name, int id)
        {
            return $"<span class=\"badge\" title=\"{WebUtility.HtmlEncode(name)}\">/api/{api}s/select?id={id}</span>";
        }
    }
}
