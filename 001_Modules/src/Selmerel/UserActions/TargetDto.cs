namespace JaldaLin
{
    /// <summary>
    /// A target as the remote control's pages and API hand it out.
    /// </summary>
    public class TargetDto
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string NameLocalized { get; set; }

        public int Brightness { get; set; }

        public bool IsSelected { get; set; }

        public string ImageName { get; set; }

        public static TargetDto FromTarget(ITarget target, string imageName)
        {
            return new TargetDto
            {
                Id = target.Id,
                Name = target.Name,
                NameLocalized = Localization.Localize(target.Name),
                Brightness = (int)(100 * target.Brightness),
                IsSelected = target.IsSelected,
                ImageName = imageName
            };
        }
    }
}
