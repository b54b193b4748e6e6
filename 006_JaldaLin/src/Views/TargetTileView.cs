using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Tile of the targets grid: the target's icon with its name, selection and deleted state.
    /// </summary>
    public class TargetTileView : TileView
    {
        private readonly SkiaTargetIcon _icon;

        public ITarget Target => TileItem as ITarget;

        public bool IsDeleted => Target?.IsDeleted ?? false;

        public override bool AddMode
        {
            get => _icon.AddMode;
            set => _icon.AddMode = value;
        }

        public TargetTileView()
        {
            _icon = new SkiaTargetIcon
            {
                InputTransparent = true,
                WithTitle = true,
                IsFillFrame = true,
                IsIconStretched = true,
                BorderSize = SelmerelSizes.EffectRendererBorder,
            };
            Children.Add(_icon);
            Grid.SetRowSpan(_icon, 2);
        }

        public override void RenderItem()
        {
            if (Target == null)
            {
                _icon.ReDraw();
                return;
            }
            _icon.TitleText = Localization.Localize(Target.Name);
            _icon.IsSelected = Target.IsSelected;
            _icon.Opacity = Target.IsDeleted ? 0.5 : 1.0;
            _icon.SetTarget(Target);
        }

        public override void Reset()
        {
            _icon.TitleText = string.Empty;
            _icon.IsSelected = false;
            _icon.SetTarget(null);
        }
    }
}
