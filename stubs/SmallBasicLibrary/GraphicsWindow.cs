// Stand-in for the Small Basic library's graphics window and shapes: one Windows Forms window
// that paints a list of filled shapes, which key handlers may change from their own threads.
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.SmallBasic.Library
{
    public delegate void SmallBasicCallback();

    public static class GraphicsWindow
    {
        internal static Window Window;
        // Key handlers still running; each runs on a thread of its own, so the window keeps drawing.
        internal static int Running;
        internal static Primitive Brush;
        private static Primitive lastKey;

        public static event SmallBasicCallback KeyDown;

        public static Primitive CanResize
        {
            set
            {
                bool resizable = Primitive.ConvertToBoolean(value);
                Window.FormBorderStyle = resizable ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
                Window.MaximizeBox = resizable;
            }
        }

        public static Primitive Height
        {
            set { Window.ClientSize = new Size(Window.ClientSize.Width, (int)value.Number); }
        }

        public static Primitive Width
        {
            set { Window.ClientSize = new Size((int)value.Number, Window.ClientSize.Height); }
        }

        public static Primitive BrushColor
        {
            set { Brush = value; }
        }

        public static Primitive LastKey
        {
            get { return lastKey; }
        }

        internal static void Open()
        {
            Window = new Window();
            KeyDown = null;
        }

        internal static void Press(Keys key)
        {
            lastKey = key.ToString();
            SmallBasicCallback handler = KeyDown;
            if (handler != null)
            {
                Interlocked.Increment(ref Running);
                new Thread(() =>
                {
                    handler();
                    Interlocked.Decrement(ref Running);
                }) { IsBackground = true }.Start();
            }
        }
    }

    internal sealed class Shape
    {
        internal string Name;
        internal bool Ellipse;
        internal Color Color;
        internal double X, Y, Width, Height;
    }

    internal sealed class Window : Form
    {
        internal readonly List<Shape> Shapes = new List<Shape>();
        internal int Changed;

        internal Window()
        {
            DoubleBuffered = true;
            // Shapes change on the handlers' threads; the window repaints soon after each change.
            var timer = new System.Windows.Forms.Timer { Interval = 15, Enabled = true };
            timer.Tick += (sender, e) =>
            {
                if (Interlocked.Exchange(ref Changed, 0) == 1)
                {
                    Invalidate();
                }
            };
            Disposed += (sender, e) => timer.Dispose();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            GraphicsWindow.Press(e.KeyCode);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            lock (Shapes)
            {
                foreach (Shape shape in Shapes)
                {
                    // Shapes here are only filled; Small Basic also outlines each added shape with
                    // the pen color.
                    using (var brush = new SolidBrush(shape.Color))
                    {
                        var bounds = new RectangleF((float)shape.X, (float)shape.Y, (float)shape.Width, (float)shape.Height);
                        if (shape.Ellipse)
                        {
                            e.Graphics.FillEllipse(brush, bounds);
                        }
                        else
                        {
                            e.Graphics.FillRectangle(brush, bounds);
                        }
                    }
                }
            }
        }
    }

    public static class Shapes
    {
        private static int count;

        public static Primitive AddRectangle(Primitive width, Primitive height)
        {
            return Add("Rectangle", false, width, height);
        }

        public static Primitive AddEllipse(Primitive width, Primitive height)
        {
            return Add("Ellipse", true, width, height);
        }

        public static void Move(Primitive shapeName, Primitive x, Primitive y)
        {
            Change(shapes =>
            {
                Shape shape = shapes.Find(s => s.Name == shapeName.ToString());
                if (shape != null)
                {
                    shape.X = x.Number;
                    shape.Y = y.Number;
                }
            });
        }

        public static void Remove(Primitive shapeName)
        {
            Change(shapes => shapes.RemoveAll(s => s.Name == shapeName.ToString()));
        }

        private static Primitive Add(string kind, bool ellipse, Primitive width, Primitive height)
        {
            // Colors are looked up with Color.FromName, so only named colors fill as asked; Small
            // Basic also accepts color strings such as #RRGGBB.
            var shape = new Shape
            {
                Name = kind + Interlocked.Increment(ref count),
                Ellipse = ellipse,
                Color = Color.FromName(GraphicsWindow.Brush.ToString()),
                Width = width.Number,
                Height = height.Number
            };
            Change(shapes => shapes.Add(shape));
            return shape.Name;
        }

        private static void Change(System.Action<List<Shape>> change)
        {
            Window window = GraphicsWindow.Window;
            lock (window.Shapes)
            {
                change(window.Shapes);
            }
            window.Changed = 1;
        }
    }
}
