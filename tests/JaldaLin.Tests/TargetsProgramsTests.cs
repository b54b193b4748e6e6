using System;
using System.Drawing;
using System.IO;
using System.Linq;
using JaldaLin;
using Xunit;

namespace JaldaLin.Tests
{
    [Collection("DataService")]
    public class TargetsProgramsTests
    {
        private static ITarget NewDatabaseWithTarget()
        {
            DataService.Instance.Initialize(Path.Combine(Path.GetTempPath(), "jaldalin-" + Guid.NewGuid() + ".db"), null);
            var target = TargetFactory.Create();
            DataService.Instance.AddSetTarget(target);
            return target;
        }

        [Fact]
        public void MapKeepsItsItemsPositionsAndDropsItemsOfMissingTargets()
        {
            var target = NewDatabaseWithTarget();
            var map = MapService.Instance.AddMap("Stage", new TargetMapBackground { Data = "", Size = new Size(640, 480) });
            map.Items.Add(new TargetMapItem(target) { Location = new PointF(12.5f, 40) });
            map.Items.Add(new TargetMapItem(TargetFactory.Create()));
            MapService.Instance.SelectMap(map);

            MapService.Instance.Initialize();

            var item = MapService.Instance.SelectedMap.Items.Single();
            Assert.Equal(target.UniqueId, item.TargetId);
            Assert.Equal(new PointF(12.5f, 40), item.Location);
            Assert.Equal(new Size(640, 480), MapService.Instance.SelectedMap.Background.Size);
        }

        private static IProgram Tile(int page, int place)
        {
            var program = ProgramEntity.Create();
            program.TilePosition = TilePositionCalc.GetTilePosition(page, place, GridConfiguration.Programs.CellsCount);
            return program;
        }

        [Fact]
        public void ArrangingFreesACellByMovingTilesUpToTheNextGap()
        {
            var cells = GridConfiguration.Programs.CellsCount;
            var tiles = new[] { Tile(0, 2), Tile(0, 3), Tile(0, 5) };

            TilePositionCalc.ArrangeItems(tiles, 2, 0, 0, cells);

            Assert.Equal(new[] { 3, 4, 5 }, tiles.Select(t => t.PagePosition));
        }

        [Fact]
        public void TileThrownToAFullPageGetsANewPageInBetween()
        {
            var cells = GridConfiguration.Programs.CellsCount;
            var full = Enumerable.Range(0, cells).Select(i => Tile(1, i)).ToList();
            var tiles = full.Append(Tile(0, 0)).ToList();
            var added = false;

            Assert.Equal(TilePositionCalc.GetTilePosition(0, 1, cells), TilePositionCalc.GetThrownTilePosition(tiles, false, 1, 0, 1, cells));
            var position = TilePositionCalc.GetThrownTilePosition(tiles, true, 1, 0, 1, cells, () => added = true);

            Assert.True(added);
            Assert.Equal(TilePositionCalc.GetTilePosition(1, 0, cells), position);
            Assert.All(full, t => Assert.Equal(2, t.Page));
        }
    }
}
