/*
 * Converts between the app's data and the keypad's model. FromApp rebuilds KeypadData.Targets and
 * KeypadData.Lights from the data service and replaces both lists, so keypad code that reads them
 * sees a snapshot from the last call. ToApp goes the other way and resolves keypad lights back to
 * app lights by UUID.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JaldaLin.Keypad;

namespace JaldaLin
{
    public static class KeypadAdapter
    {
        public static void FromApp()
        {
            List<KeypadTarget> targets = new List<KeypadTarget>();
            List<KeypadLight> lights = new List<KeypadLight>();

            foreach (var appTarget in DataService.Instance.GetSetTargets())
            {
                var SelmerelTargetId = appTarget.UniqueId;
                var Address = appTarget.SetAddress;
                var Name = appTarget.Name;
                var Type = (int) appTarget.Type;
                var SetSize = appTarget.SetSize;
                var IsIdentifyActive = appTarget.IsIdentifyActive;
                var ProdId = appTarget.ProdId;

                var keypadTarget = new KeypadTarget
                {
                    SelmerelTargetId = SelmerelTargetId,
                    Address = Address,
                    Name = Name,
                    Type = Type,
                    SetSize = SetSize,
                    IsIdentifyActive = IsIdentifyActive,
                    ProdId = ProdId
                };
                targets.Add(keypadTarget);
            }

            foreach (var appLight in DataService.Instance.GetLights())
            {
                // Only lights that support fixture numbers and whose name parses as an integer
                // enter the keypad list. A name "12" yields fixture 12 in state SET, "0" yields
                // NOT_SET, and a name such as "Hall" leaves the light out.
                if (LightChangeNameItem.FixtureNumberSupported(appLight)
                    && int.TryParse(appLight.Name, out int fixture))
                {
                    var SelmerelLightUuid = appLight.Uuid;
                    var SetAddr =appLight.SetAddr;

                    var keypadLight = new KeypadLight
                    {
                        SelmerelLightUuid = SelmerelLightUuid, SetAddr = SetAddr, FixtureNumber = fixture,
                        State = (fixture == 0) ? State.NOT_SET : State.SET
                    };
                    lights.Add(keypadLight);
                }
            }

            KeypadData.Lights=lights;
            KeypadData.Targets=targets;
        }

        public static IEnumerable<ILight> ToApp(List<KeypadLight> selection)
        {
            var result = new List<ILight>();
            // The app lights are listed once, and each selected item is then found by a linear
            // scan on Uuid. The result keeps the selection's order, and a duplicate in the
            // selection appears twice.
            var lights = DataService.Instance.GetLights().ToList();
            foreach (var item in selection)
            {
                var uuid = item.SelmerelLightUuid;
                var light = lights.FirstOrDefault(l => l.Uuid.Equals(uuid));
                // A selection entry with no matching app light is left out of the result.
                if (light == null)
                {
                    Debugger.Break();
                    continue;
                }
                result.Add(light);
            }

            return result;
        }
    }
}
