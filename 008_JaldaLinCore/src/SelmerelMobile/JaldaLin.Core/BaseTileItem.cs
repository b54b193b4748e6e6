/*
 * Persistable, XML-serializable base for items placed on a paged tile grid, holding a stored
 * Position, an Id and a Name. TilePosition converts between that stored Position and a flat index
 * that assumes 12 tiles per page. The conversion goes through TilePositionCalc.
 */
using SQLite;
using System.Xml.Serialization;

namespace JaldaLin
{
    public class BaseTileItem
    {
        [Column("position"), XmlAttribute("position")]
        public int Position { get; set; }

        [Column("_id"), PrimaryKey, AutoIncrement, XmlAttribute("_id")]
        public int Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [Ignore, XmlIgnore]
        public bool IsLatched { get; set; }

        [Ignore, XmlIgnore]
        public virtual bool IsFlash { get; }

        /// <summary>
        /// Reading splits Position with TilePositionCalc and flattens it as page * 12 + slot.
        /// Writing splits the other way: 27 gives page 2, slot 3, and
        /// TilePositionCalc.GetPosition(2, 3) then becomes Position.
        /// </summary>
        [Ignore, XmlIgnore]
        public int TilePosition
        {
            get
            {
                var page = TilePositionCalc.GetPage(Position);
                var positionOnPage = TilePositionCalc.GetPositionOnPage(Position);
                var tilePosition = page * 12 + positionOnPage;
                return tilePosition;
            }
            set
            {
                var page = value / 12;
                var positionOnPage = value % 12;
                Position = TilePositionCalc.GetPosition(page, positionOnPage);
            }
        }

        public override string ToString()
        {
            return string.Format("Id:{0}, Name:{1}", Id, Name);
        }
    }
}
