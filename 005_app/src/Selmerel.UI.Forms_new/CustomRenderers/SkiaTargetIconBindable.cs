using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// SkiaTargetIcon whose target comes from a binding.
    /// </summary>
    public class SkiaTargetIconBindable : SkiaTargetIcon
    {
        public static readonly BindableProperty TargetProperty = BindableProperty.Create(nameof(Target), typeof(ITarget), typeof(SkiaTargetIconBindable), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SkiaTargetIconBindable)bindable).SetTarget((ITarget)newValue));

        public ITarget Target
        {
            get => (ITarget)GetValue(TargetProperty);
            set => SetValue(TargetProperty, value);
        }
    }
}
