/*
 * Lays out form-like rows in a two-column Grid, with a label column and a control column sized by
 * star ratio. Every row is created up front with zero height, so a row stays hidden until controls
 * are added to it, and removing controls collapses it again. ElementGridRow captures a row's
 * height when the row is filled, so its visibility can be toggled later.
 */
using Xamarin.Forms;
using System;
using System.Linq;

namespace JaldaLin {

    public class ElementGrid : Grid {

        private readonly double SPACING;

        /// <summary>
        /// maxRowIndex is the number of rows created. Any later rowIndex plus the number of
        /// controls must stay within it, or the RowDefinitions indexer throws. The default widths
        /// split the space 2:5.
        /// </summary>
        public ElementGrid(int maxRowIndex, int labelsWidth = 2, int controlsWidth = 5) {
            SPACING = SelmerelSizes.StandardSpacing;
            RowSpacing = 0;
            ColumnSpacing = 2;
            RowDefinitions = new RowDefinitionCollection();
            ColumnDefinitions = new ColumnDefinitionCollection {
                new ColumnDefinition {
                    Width = new GridLength(labelsWidth,GridUnitType.Star)
                },
                new ColumnDefinition {
                    Width =  new GridLength(controlsWidth,GridUnitType.Star)
                }
            };
            for(int i=0;i<maxRowIndex;i++) {
                RowDefinitions.Add(new RowDefinition {
                    Height =new GridLength(0)
                });
            }
        }

        /// <summary>
        /// Reuses the first constructor with the default column widths, then overrides the row
        /// spacing.
        /// </summary>
        public ElementGrid(int rowCount, int columnCount, double rowSpacing) : this(rowCount) { RowSpacing = rowSpacing; }

        public void AddElementControls(int rowIndex, double spacing, params View[] controls) {
            AddElementControls(rowIndex, spacing, null, controls);
        }

        public void AddElementControls(int rowIndex, double spacing,Label label, params View[] controls) {
            AddElementControls(rowIndex, label, spacing, controls);
        }

        public ElementGridRow AddElementControls(int rowIndex, params View[] controls) {
            return AddElementControls(rowIndex, null, controls);
        }

        public ElementGridRow AddElementControls(int rowIndex, Label label, params View[] controls) {
            return AddElementControls2(rowIndex, label, controls);
        }

        /// <summary>
        /// Uses the default SPACING and reports the height of the first row only. The returned row
        /// therefore toggles just that one row, even when several controls fill the rows after it.
        /// </summary>
        public ElementGridRow AddElementControls2(int rowIndex, View label, params View[] controls) {
            this.AddElementControls(rowIndex, label, SPACING, controls);
            double height = RowDefinitions[rowIndex].Height.Value;
            return new ElementGridRow(this, rowIndex, height);
        }

        /// <summary>
        /// Example: a label with no HeightRequest (-1), a control with HeightRequest 40 and spacing
        /// 8 give a row 48 high. If both are unset, the maximum is -1, which is under 1, so
        /// StandardHeight plus spacing is used. A label with no controls spans both columns and
        /// takes its own HeightRequest or StandardHeight, with no spacing added.
        /// </summary>
        private void AddElementControls(int rowIndex, View label, double spacing, params View[] controls) {
            if (label!=null) {
                this.Children_Add(label, 0, rowIndex);
                // With several controls, the label spans the rows they fill; the controls go one
                // per row, starting at rowIndex.
                if (controls.Length>1) {
                    Grid.SetRowSpan(label, controls.Length);
                }
                if (!controls.Any()) {
                    Grid.SetColumnSpan(label, 2);
                    RowDefinitions[rowIndex].Height =label.HeightRequest>-1 ? label.HeightRequest : SelmerelSizes.StandardHeight;
                }
            }
            for (int i=0;i<controls.Length;i++) {
                View control = controls[i];
                control.VerticalOptions = LayoutOptions.Center;
                double heightRequest = Math.Max(label?.HeightRequest ?? 0,control.HeightRequest);
                if (heightRequest < 1) {
                    heightRequest = SelmerelSizes.StandardHeight;
                }
                RowDefinitions[rowIndex + i].Height = heightRequest + spacing;

                this.Children_Add(control, label == null ? 0 : 1, rowIndex + i);
                if (label == null) {
                    Grid.SetColumnSpan(control, 2);
                }
            }
        }

        /// <summary>
        /// Only the control is removed and its row zeroed; a label in that row stays in Children.
        /// Null or absent controls are skipped.
        /// </summary>
        public void RemoveElementControls(params View[] controls) {
            foreach(var control in controls) {
                if (control!=null && Children.Contains(control)) {
                    int row = Grid.GetRow(control);
                    if (RowDefinitions[row].Height.Value!=0) {
                        RowDefinitions[row].Height = new GridLength(0);
                    }
                    Children.Remove(control);
                }
            }
        }

    }

    public class ElementGridRow {

        private readonly ElementGrid _grid;

        private readonly int _index;
        public int Index => _index;

        private readonly double _height;


        public ElementGridRow(ElementGrid grid, int index, double height) {
            _grid = grid;
            _index = index;
            _height = height;
        }

        /// <summary>
        /// Visibility is read from the row height; showing the row restores the height captured
        /// when it was filled.
        /// </summary>
        public bool IsVisible {
            get {
                return _grid.RowDefinitions[Index].Height.Value > 0;
            }
            set {
                _grid.RowDefinitions[Index].Height = value ?_height : 0;
            }
        }

        public ElementGridRow AddElementControls(int rowIndex, Label label, params View[] controls) => _grid.AddElementControls(rowIndex, label, controls);
    }

}
