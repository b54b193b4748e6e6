/*
 * Popup for choosing which modules a TargetMap draws. Each switch starts toggled when the map's
 * current Modules list holds its type. OK rebuilds the list from the switches in the fixed order
 * Target, Program, Brightness, Identify, assigns it to the map and saves through MapService, while
 * Cancel closes without touching the map.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public class MapOptionsPopup : SelmerelPopup
    {
        readonly TargetMap _map;

        SwitchWithLabel _target;
        SwitchWithLabel _program;
        SwitchWithLabel _brightness;
        SwitchWithLabel _identify;

        public MapOptionsPopup(TargetMap map)
        {
            _map = map;
            Title = LocalizationTodo.TODO("Map options");

            _target = CreateSwitch(TargetMapModuleType.Target);
            _program = CreateSwitch(TargetMapModuleType.Program);
            _brightness = CreateSwitch(TargetMapModuleType.Brightness);
            _identify = CreateSwitch(TargetMapModuleType.Identify);

            Content = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Children = { _target, _brightness, _identify }
            };

            AddCancelButton(CancelHandler);
            AddOKButton(OkHandler);
        }

        void CancelHandler(object sender, EventArgs e)
        {
            PopupResult = PopupResult.Cancel;
            Close();
        }

        void OkHandler(object sender, EventArgs e)
        {
            // List order fixes cell positions, since MapDraw places modules by index: with Target
            // and Identify on, Identify is drawn in the second cell.
            var modules = new List<TargetMapModuleType>();
            if (_target.Switch.IsToggled)
            {
                modules.Add(TargetMapModuleType.Target);
            }

            if (_program.Switch.IsToggled)
            {
                modules.Add(TargetMapModuleType.Program);
            }

            if (_brightness.Switch.IsToggled)
            {
                modules.Add(TargetMapModuleType.Brightness);
            }

            if (_identify.Switch.IsToggled)
            {
                modules.Add(TargetMapModuleType.Identify);
            }

            _map.Modules = modules;
            MapService.Instance.Save();
            PopupResult = PopupResult.OK;
            Close();
        }

        SwitchWithLabel CreateSwitch(TargetMapModuleType type)
        {
            var text = LocalizationTodo.TODO(type.ToString());
            var isToggled = _map.Modules.Contains(type) ? true : false;

            var view = new SwitchWithLabel(text, isToggled);
            view.Label.TextColor = SelmerelColors.TextColor;
            view.Switch.OnColor = SelmerelColors.AccentColor;

            return view;
        }
    }
}
