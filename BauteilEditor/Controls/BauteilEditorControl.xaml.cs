/*
 * Hosts a LorviRen CAD editor in a WPF control and keeps its drawing in step with the Graphic of
 * the selected tab, in both directions. When the tab selection changes, LoadGraphic clears the
 * drawing and rebuilds it from the model elements. While it does so, _ignoreEvents is set, so the
 * DrawingChange events it causes do not write back. Any other drawing change, or a call to the
 * internal UpdateGraphic, clears the selected Graphic's elements and rebuilds them from the
 * drawing items. Both directions use paired mappings for positions, text alignment, connection
 * types and solid vertices, and each pair must stay the inverse of the other.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using LorviRen.Base;
using LorviRen.GUI;
using LorviRen.Symbols;
using VertTextAlign = Dendrit.Core.BauteilLibrary.VertTextAlign;
using HorzTextAlign = Dendrit.Core.BauteilLibrary.HorzTextAlign;
using Component = Dendrit.Core.BauteilLibrary.Model.Component;
using ConnectionType = Dendrit.Core.BauteilLibrary.Model.ConnectionType;
using Graphic = Dendrit.Core.BauteilLibrary.Model.Graphic;
using System.Windows.Media.Media3D;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using BauteilEditor.Properties;
using CADEditor = LorviRen.GUI.CADEditor;

namespace BauteilEditor.Controls
{
    /// <summary>
    ///     Interaction logic for BauteilEditorControl.xaml
    /// </summary>
    public partial class BauteilEditorControl : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for CadEditor, assigned once in the constructor from CreateCadEditor.
        /// </summary>
        private CADEditor _cadEditor;
        /// <summary>
        /// The drawing the editor was created with. LoadGraphic fills this object, while the
        /// drawing-to-model direction reads _cadEditor.Drawing.
        /// </summary>
        private CADDrawing _drawing;
        /// <summary>
        /// True only while WithIgnoreEvents runs its action. Drawing_DrawingChange then still
        /// announces SelectedItems but skips writing the drawing back into the model.
        /// </summary>
        private bool _ignoreEvents;

        public BauteilEditorControl()
        {
            // Created before InitializeComponent; creating it also caches _drawing and subscribes
            // the drawing's events.
            CadEditor = CreateCadEditor();
            InitializeComponent();

            // A new data context jumps back to the first tab.
            DataContextChanged += BauteilEditorControl_DataContextChanged;

            // Watches the tab items through their default collection view, so tabs that appear
            // while none is selected get a selection.
            var viewSource = CollectionViewSource.GetDefaultView(TabControl.Items);
            viewSource.CollectionChanged += ViewSource_CollectionChanged;
        }

        private void ViewSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Acts only when nothing is selected and at least one tab exists. An existing
            // selection is kept, and an empty list does nothing.
            if (TabControl.SelectedItem == null && TabControl.Items.Count > 0)
                TabControl.SelectedItem = TabControl.Items[0];
        }

        /// <summary>
        /// Typed view over DataContext. It returns null when the context is not a Component, and
        /// setting it replaces DataContext, which raises DataContextChanged.
        /// </summary>
        public Component Component
        {
            get => DataContext as Component;
            set => DataContext = value;
        }


        public CADEditor CadEditor
        {
            get => _cadEditor;
            private set
            {
                // Assigning the same editor again raises no PropertyChanged.
                if (Equals(value, _cadEditor))
                    return;

                _cadEditor = value;
                OnPropertyChanged();
            }
        }

        public IEnumerable<ISymbol> SelectedItems
        {
            get
            {
                // Takes a snapshot array of the selection and keeps only ISymbol items. The result
                // is null when the editor, drawing or item collection is missing.
                // Drawing_DrawingChange announces this property on every drawing change.
                return _cadEditor?.Drawing?.Items?.SelectedItems.ToArray().OfType<ISymbol>();
            }
        }

        private Graphic SelectedGraphic
        {
            get
            {
                // The selected tab item is the Graphic being edited. The result is null when
                // nothing is selected or the item is not a Graphic.
                return TabControl.SelectedItem as Graphic;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void LoadGraphic(Graphic graphic)
        {
            // This must stay the exact inverse of the static MapVert. An unknown value throws and stops
            // the load partway through.
            LorviRen.Symbols.TwoD.VertTextAlign MapVert(VertTextAlign align)
            {
                switch (align)
                {
                    case VertTextAlign.Top:
                        return LorviRen.Symbols.TwoD.VertTextAlign.top;
                    case VertTextAlign.Middle:
                        return LorviRen.Symbols.TwoD.VertTextAlign.center;
                    case VertTextAlign.Bottom:
                        return LorviRen.Symbols.TwoD.VertTextAlign.bottom;
                    case VertTextAlign.Baseline:
                        return LorviRen.Symbols.TwoD.VertTextAlign.baseLine;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(align), align, null);
                }
            }

            // Exact inverse of the static MapHorz for the three horizontal values; any other value
            // throws and leaves the drawing partly filled.
            LorviRen.Symbols.TwoD.HorzTextAlign MapHorz(HorzTextAlign align)
            {
                switch (align)
                {
                    case HorzTextAlign.Left:
                        return LorviRen.Symbols.TwoD.HorzTextAlign.left;
                    case HorzTextAlign.Middle:
                        return LorviRen.Symbols.TwoD.HorzTextAlign.center;
                    case HorzTextAlign.Right:
                        return LorviRen.Symbols.TwoD.HorzTextAlign.right;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(align), align, null);
                }
            }

            // The inverse of the static Map: Input and Output are written as "IN" and "OUT", the
            // texts Map reads back.
            string MapType(ConnectionType type)
            {
                // Bidirectional is written as its enum name. Map turns any text other than IN or
                // OUT back into Bidirectional, so this round trip holds.
                switch (type)
                {
                    case ConnectionType.Input:
                        return "IN";
                    case ConnectionType.Output:
                        return "OUT";
                    case ConnectionType.Bidirectional:
                        return type.ToString();
                    default:
                        throw new ArgumentOutOfRangeException(nameof(type), type, null);
                }
            }

            // Cleared before the null check, so with no graphic selected the editor shows an empty
            // drawing.
            _drawing.Items.Clear();

            if (graphic == null)
                return;

            // Each element is tried against eight model types in the order of the chain below, and
            // the first match builds one drawing item. An element of none of these types adds
            // nothing to the drawing.
            foreach (var element in graphic.Elements)
            {
                var arc = element as Dendrit.Core.BauteilLibrary.Model.Elements.Arc;
                var solid = element as Dendrit.Core.BauteilLibrary.Model.Elements.Solid;
                var circle = element as Dendrit.Core.BauteilLibrary.Model.Elements.Circle;
                var connection = element as Dendrit.Core.BauteilLibrary.Model.Elements.Connection;
                var labelPoint = element as Dendrit.Core.BauteilLibrary.Model.Elements.LabelPoint;
                var line = element as Dendrit.Core.BauteilLibrary.Model.Elements.Line;
                var rectangle = element as Dendrit.Core.BauteilLibrary.Model.Elements.Rectangle;
                var textBox = element as Dendrit.Core.BauteilLibrary.Model.Elements.TextBox;

                if (line != null)
                {
                    var lorviRenElement = new LorviRen.Symbols.TwoD.Line
                    {
                        Position = ToPosition(line.InsertionPoint),
                        Position1 = ToPosition(line.EndPoint)
                    };
                    _drawing.Items.Add(lorviRenElement);
                }
                else if (arc != null)
                {
                    var lorviRenElement = new LorviRen.Symbols.TwoD.Arc
                    {
                        Position = ToPosition(arc.InsertionPoint),
                        Radius = arc.Radius,
                        StartAngle = arc.StartAngle,
                        EndAngle = arc.EndAngle
                    };
                    _drawing.Items.Add(lorviRenElement);
                }
                else if (circle != null)
                {
                    // A model circle becomes an Ellipse. Width and height go into Scale X and Y
                    // with Z fixed at 1, and the three angles go into Rotation; UpdateGraphic
                    // reads them back from the same places.
                    var lorviRenElement = new LorviRen.Symbols.TwoD.Ellipse()
                    {
                        Position = ToPosition(circle.InsertionPoint),
                        Scale = new Scale(circle.Width, circle.Height, 1),
                        Rotation = new Rotation(circle.Rx, circle.Ry, circle.Rz)
                    };
                    _drawing.Items.Add(lorviRenElement);
                }
                else if (connection != null)
                {
                    // The layer list is joined with commas, and UpdateGraphic passes that string
                    // back.
                    var lorviRenElement = new LorviRen.Symbols.HydConnection()
                    {
                        Id = connection.Id,
                        Position = ToPosition(connection.InsertionPoint),
                        LayerTypes = String.Join(",", connection.Layers),
                        Type = MapType(connection.Type),
                        Visible = connection.Visible,
                        GeoCorrection = connection.GeodeticHeight,
                    };
                    _drawing.Items.Add(lorviRenElement);
                }
                else if (labelPoint != null)
                {
                    var lorviRenElement = new LorviRen.Symbols.LabelPoint()
                    {
                        Position = ToPosition(labelPoint.InsertionPoint)
                    };
                    _drawing.Items.Add(lorviRenElement);
                }
                else if (rectangle != null)
                {
                    // The rectangle's corner radii go to XRadius and YRadius; size and rotation
                    // are stored like the circle's.
                    var lorviRenElement = new LorviRen.Symbols.TwoD.Rectangle()
                    {
                        Position = ToPosition(rectangle.InsertionPoint),
                        Scale = new Scale(rectangle.Width, rectangle.Height, 1),
                        Rotation = new Rotation(rectangle.Rx, rectangle.Ry, rectangle.Rz),
                        XRadius = rectangle.RadiusX,
                        YRadius = rectangle.RadiusY
                    };
                    _drawing.Items.Add(lorviRenElement);
                }
                else if (textBox != null)
                {
                    // ID and text are copied as they are, and both alignments go through the local
                    // mapping functions above.
                    var lorviRenElement = new LorviRen.Symbols.TwoD.TextBox ()
                    {
                        Position = ToPosition(textBox.InsertionPoint),
                        Scale = new Scale(textBox.Width, textBox.Height, 1),
                        Rotation = new Rotation(textBox.Rx, textBox.Ry, textBox.Rz),
                        ID = textBox.Id,
                        Text = textBox.Text,
                        VertTextAlign = MapVert(textBox.VertTextAlign),
                        HorzTextAlign = MapHorz(textBox.HorzTextAlign)
                    };
                    _drawing.Items.Add(lorviRenElement);
                }
                else if (solid != null)
                {
                    // The first model vertex becomes Position and the rest are stored relative to
                    // it. For example, (1,1,0), (3,1,0), (3,4,0) give Position (1,1,0) and
                    // Vertices (2,0,0), (2,3,0); GetVertices reverses this.
                    var lorviRenElement = new LorviRen.Symbols.TwoD.Solid
                    {
                        Vertices = solid.Vertices.Skip(1).Select(v => ToRelativeVertex(solid.Vertices[0], v)).ToArray(),
                        Position = ToPosition(solid.Vertices[0])
                    };
                    _drawing.Items.Add(lorviRenElement);
                }
            }
        }

        /// <summary>
        /// Component-wise difference v minus origin; for example, v (3,4,0) against origin (1,1,0)
        /// gives (2,3,0).
        /// </summary>
        private static Vertex ToRelativeVertex(Point3D origin, Point3D v)
        {
            return new Vertex(v.X - origin.X, v.Y - origin.Y, v.Z - origin.Z);
        }

        private static Position ToPosition(Point3D p)
        {
            return new Position (p.X, p.Y, p.Z);
        }

        private void BauteilEditorControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Every DataContext change, including one made through the Component setter, selects
            // index 0.
            TabControl.SelectedIndex = 0;
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The WinForms editor is wrapped in a WindowsFormsHost and placed in row 1 of Grid
            // each time Loaded is raised.
            var winFormsHost = new WindowsFormsHost
                {
                    Child = CadEditor
                };
            winFormsHost.SetValue(Grid.RowProperty, 1);
            Grid.Children.Add(winFormsHost);
        }

        private CADEditor CreateCadEditor()
        {
            // The grid step is 0.01 on every axis.
            var cadEditor = new CADEditor
            {
                Drawing = new CADDrawing
                {
                    Modified = false,
                    ZoomFactor = 300,
                    Grid = { X = 0.01, Y = 0.01, Z = 0.01 },
                    Lighting = true,
                }
            };

            // Subscribed to a handler that does nothing.
            cadEditor.Drawing.Invalidate += Drawing_Invalidate;
            // DrawingChange drives both the SelectedItems notification and the write back into the
            // model.
            cadEditor.Drawing.DrawingChange += Drawing_DrawingChange;

            // Same object as cadEditor.Drawing at this point; LoadGraphic writes into it.
            _drawing = cadEditor.Drawing;

            return cadEditor;
        }

        private void Drawing_DrawingChange(object sender, EventArgs e)
        {
            // Raised before the _ignoreEvents check, so selection listeners also hear of changes
            // made while a graphic is being loaded.
            OnPropertyChanged(nameof(SelectedItems));
            if (_ignoreEvents)
                return;
            // Shares the lock on this with the internal UpdateGraphic, so the two writers never
            // rebuild the Elements list at the same time.
            lock (this)
            {
                UpdateGraphic(_cadEditor?.Drawing, this.SelectedGraphic);
            }
        }

        /// <summary>
        /// Drawing-to-model direction. A null graphic changes nothing. The graphic's elements are
        /// cleared before the drawing is checked, so a null drawing leaves the graphic empty.
        /// </summary>
        private static void UpdateGraphic(CADDrawing drawing, Graphic graphic)
        {
            Point3D ToPoint3D(Vertex v) => new Point3D(v.X, v.Y, v.Z);

            if (graphic == null)
                return;

            var graphicElements = graphic.Elements;
            graphicElements.Clear();

            if (drawing == null)
                return;

            // Each drawing item is matched by its runtime type in the order below and rebuilt as a
            // new model element. Items of other types are not copied into the model.
            foreach (var element in drawing.Items)
            {
                if (element is LorviRen.Symbols.TwoD.Line line)
                {
                    graphicElements.Add(new Dendrit.Core.BauteilLibrary.Model.Elements.Line(
                        ToPoint3D(line.Position),
                        ToPoint3D(line.Position1)
                    ));
                }
                else if (element is LorviRen.Symbols.TwoD.Rectangle rectangle)
                {
                    graphicElements.Add(new Dendrit.Core.BauteilLibrary.Model.Elements.Rectangle(
                        ToPoint3D(rectangle.Position),
                        rectangle.Scale.X,
                        rectangle.Scale.Y,
                        rectangle.Rotation.X,
                        rectangle.Rotation.Y,
                        rectangle.Rotation.Z,
                        rectangle.XRadius,
                        rectangle.YRadius
                    ));
                }
                else if (element is LorviRen.Symbols.TwoD.Ellipse circle)
                {
                    var r = circle.Rotation;
                    var s = circle.Scale;
                    graphicElements.Add(new Dendrit.Core.BauteilLibrary.Model.Elements.Circle(
                        ToPoint3D(circle.Position), 
                        s.X, s.Y, 
                        r.X, r.Y, r.Z
                    ));
                }
                else if (element is LorviRen.Symbols.TwoD.TextBox textBox)
                {
                    graphicElements.Add(new Dendrit.Core.BauteilLibrary.Model.Elements.TextBox(
                        textBox.ID, 
                        ToPoint3D(textBox.Position), 
                        textBox.Scale.X, textBox.Scale.Y, 
                        textBox.Rotation.X, textBox.Rotation.Y, textBox.Rotation.Z, 
                        textBox.Text, 
                        MapVert(textBox.VertTextAlign), 
                        MapHorz(textBox.HorzTextAlign)
                    ));
                }
                else if (element is LorviRen.Symbols.HydConnection connection)
                {
                    // LayerTypes is passed back as the comma-joined string built by LoadGraphic,
                    // and the type text goes through Map.
                    graphicElements.Add(new Dendrit.Core.BauteilLibrary.Model.Elements.Connection(
                        connection.Id, 
                        ToPoint3D(connection.Position), 
                        connection.LayerTypes,
                        Map(connection.Type), 
                        connection.Visible, 
                        connection.GeoCorrection
                    ));
                }
                else if (element is LorviRen.Symbols.TwoD.Arc arc)
                {
                    graphicElements.Add(new Dendrit.Core.BauteilLibrary.Model.Elements.Arc(
                        ToPoint3D(arc.Position), 
                        arc.Radius, 
                        arc.StartAngle, 
                        arc.EndAngle
                    ));
                }
                else if (element is LorviRen.Symbols.LabelPoint labelPoint)
                {
                    graphicElements.Add(new Dendrit.Core.BauteilLibrary.Model.Elements.LabelPoint(ToPoint3D(labelPoint.Position)));
                }
                else if (element is LorviRen.Symbols.TwoD.Solid solid)
                {
                    // GetVertices turns the relative solid back into absolute points, which are
                    // then copied into Point3D values.
                    graphicElements.Add(new Dendrit.Core.BauteilLibrary.Model.Elements.Solid(GetVertices(solid).Select(v => new Point3D(v.X, v.Y, v.Z)).ToArray()));
                }
            }
        }

        /// <summary>
        /// Yields Position first, then each stored vertex plus Position. For example, Position
        /// (1,1,0) with Vertices (2,0,0), (2,3,0) yields (1,1,0), (3,1,0), (3,4,0).
        /// </summary>
        private static IEnumerable<Vertex> GetVertices(LorviRen.Symbols.TwoD.Solid solid)
        {
            yield return solid.Position;
            foreach (var vertex in solid.Vertices)
                yield return vertex + solid.Position;
        }

        /// <summary>
        /// Compares case-insensitively, so "in" and "Out" also match. Null, "Bidirectional" or any
        /// other text gives Bidirectional.
        /// </summary>
        private static ConnectionType Map(string lorviRenConnectionType)
        {
            if (string.Equals(lorviRenConnectionType, "IN", StringComparison.InvariantCultureIgnoreCase))
                return ConnectionType.Input;

            if (string.Equals(lorviRenConnectionType, "OUT", StringComparison.InvariantCultureIgnoreCase))
                return ConnectionType.Output;

            return ConnectionType.Bidirectional;
        }

        /// <summary>
        /// Inverse of the local MapVert in LoadGraphic. An unknown value throws, and because
        /// UpdateGraphic has already cleared the elements, the graphic is left with only the
        /// elements copied so far.
        /// </summary>
        private static VertTextAlign MapVert(LorviRen.Symbols.TwoD.VertTextAlign vertTextAlign)
        {
            switch (vertTextAlign)
            {
                case LorviRen.Symbols.TwoD.VertTextAlign.top:
                    return VertTextAlign.Top;
                case LorviRen.Symbols.TwoD.VertTextAlign.center:
                    return VertTextAlign.Middle;
                case LorviRen.Symbols.TwoD.VertTextAlign.bottom:
                    return VertTextAlign.Bottom;
                case LorviRen.Symbols.TwoD.VertTextAlign.baseLine:
                    return VertTextAlign.Baseline;
                default:
                    throw new ArgumentOutOfRangeException(nameof(vertTextAlign), vertTextAlign, null);
            }
        }

        /// <summary>
        /// Inverse of the local MapHorz. An unknown value throws in the same way as MapVert.
        /// </summary>
        private static HorzTextAlign MapHorz(LorviRen.Symbols.TwoD.HorzTextAlign horzTextAlign)
        {
            switch (horzTextAlign)
            {
                case LorviRen.Symbols.TwoD.HorzTextAlign.left:
                    return HorzTextAlign.Left;
                case LorviRen.Symbols.TwoD.HorzTextAlign.center:
                    return HorzTextAlign.Middle;
                case LorviRen.Symbols.TwoD.HorzTextAlign.right:
                    return HorzTextAlign.Right;
                default:
                    throw new ArgumentOutOfRangeException(nameof(horzTextAlign), horzTextAlign, null);
            }
        }

        private void Drawing_Invalidate(object sender, EventArgs e)
        {
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Does nothing when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the flag, runs the action, and clears the flag in finally, so an exception inside
        /// the action still re-enables the write back. A nested call clears the flag as soon as it
        /// returns.
        /// </summary>
        private void WithIgnoreEvents(Action action)
        {
            try
            {
                _ignoreEvents = true;
                action.Invoke();
            }
            finally
            {
                _ignoreEvents = false;
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Loading adds items one by one; with events ignored, those additions do not overwrite
            // the newly selected Graphic with a partly built drawing.
            WithIgnoreEvents(() => LoadGraphic(this.SelectedGraphic));
        }

        /// <summary>
        /// Called by MainWindow whenever a property value changes. It copies the current drawing
        /// into the selected Graphic under the same lock as Drawing_DrawingChange, even while
        /// _ignoreEvents is set.
        /// </summary>
        internal void UpdateGraphic()
        {
            lock (this)
            {
                UpdateGraphic(_cadEditor?.Drawing, this.SelectedGraphic);
            }
        }
    }
}
