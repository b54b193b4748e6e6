using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using PelreZo;

namespace JaldaLin
{
    public class App : Application
    {
        /// <summary>
        /// Registers services before Init. This constructor does not apply the default spacing
        /// styles set in the parameterless one.
        /// </summary>
        public App(IServiceCollection services)
        {
            AppInit.InitServices(services);
            AppInit.Init();
        }

        public App()
        {
            AppInit.Init();

            // applying default spacing for Grids
            var gridLayoutStyle = new Style(typeof(Grid))
            {
                ApplyToDerivedTypes = true,
                Setters =
                {
                    new Setter {
                        // ApplyToDerivedTypes makes these implicit styles apply to subclasses of
                        // Grid and StackLayout too.
                        Property = Grid.ColumnSpacingProperty,
                        Value = 6
                    },
                    new Setter {
                        Property = Grid.RowSpacingProperty,
                        Value = 6
                    }
                }
            };

            // applying default spacing for StackLayouts
            var stackLayoutStyle = new Style(typeof(StackLayout))
            {
                ApplyToDerivedTypes = true,
                Setters =
                {
                    new Setter {
                        Property = StackLayout.SpacingProperty,
                        Value = 6
                    }
                }
            };

            var resources = new ResourceDictionary
            {
                gridLayoutStyle,
                stackLayoutStyle
            };

            // Assigning a new dictionary replaces every application resource set before this
            // point, including any added during AppInit.Init.
            Application.Current.Resources = resources;
        }

        protected override void OnStart()
        {
            AppInit.OnStart();
        }

        protected override void OnSleep()
        {
            AppInit.OnSleep();
        }

        protected override void OnResume()
        {
            AppInit.OnResume();
        }
    }
}
