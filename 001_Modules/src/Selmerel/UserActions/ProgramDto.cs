using System;

namespace JaldaLin
{
    /// <summary>
    /// A program as the remote control's API hands it out.
    /// </summary>
    public class ProgramDto
    {
        public Guid Uuid { get; set; }

        public string Name { get; set; }

        public string NameLocalized { get; set; }

        public int Page { get; set; }

        public int Tile { get; set; }

        public string Function { get; set; }

        public static ProgramDto FromProgram(IProgram program)
        {
            return new ProgramDto
            {
                Uuid = program.UniqueId,
                Name = program.Name,
                NameLocalized = Localization.Localize(program.Name),
                Page = program.PagePosition,
                Tile = program.TilePosition,
                Function = program.FunctionType.ToString()
            };
        }
    }
}
