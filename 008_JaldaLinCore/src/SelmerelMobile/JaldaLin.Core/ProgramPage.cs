/*
 * Persistable records for the program grid. ProgramPage holds a page's id, position and name.
 * SceneProgram is a Program row in "scene_programs" tied to a program id and set id, with an
 * optional submaster level.
 */
using SQLite;
using System.Xml.Serialization;

namespace JaldaLin
{
    public class ProgramPage : ITileGridPage
    {
        [Column("_id"), PrimaryKey, AutoIncrement, XmlAttribute("_id")]
        public int Id { get; set; }

        [Column("position"), XmlAttribute("position")]
        public int Position { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Runtime-only flag, not stored. It starts true on every new page.
        /// </summary>
        [Ignore, XmlIgnore]
        public bool RestoreEnabled { get; set; } = true;
    }

    /// <summary>
    /// Inherits the full param store and colors from Program, with these extra columns for the
    /// scene link.
    /// </summary>
    [Table("scene_programs")]
    public class SceneProgram : Program, ISceneProgram
    {
        [Column("program_id"), XmlAttribute("program_id")]
        public int ProgramId { get; set; }

        [Column("set_id"), XmlAttribute("set_id")]
        public int SetId { get; set; }

        [Column("has_submaster"), XmlAttribute("has_submaster")]
        public bool HasSubmaster { get; set; }

        [Column("submaster"), XmlAttribute("submaster")]
        public double Submaster { get; set; }
    }
}
