/*
 * Each test constructor starts the program's _Main on a new STA thread and waits for its new
 * window, and Dispose closes that window on its own thread so the program thread can be joined.
 * Tests send keys through the window's OnKeyDown and wait on GraphicsWindow.Running for key
 * handlers to finish. They then compare copies of the shape list, whose order is sky, sun, floor,
 * demon, gun. The Shape objects are shared with the game, so a reference held across presses shows
 * later moves.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.SmallBasic.Library;
using Xunit;

// Each test starts the game on its own STA thread, as Main does, presses keys in its window and
// reads the shapes that the window paints.
public sealed class GameTests : IDisposable
{
    /// <summary>
    /// 400 / 1.2 is 333.33, the sky's height and the y where the floor starts in the expected
    /// layout.
    /// </summary>
    private const double Floor = 400 / 1.2;
    private readonly Thread program = new Thread(_SmallBasicProgram._Main);
    private readonly Window window;

    public GameTests()
    {
        Window previous = GraphicsWindow.Window;
        program.SetApartmentState(ApartmentState.STA);
        program.Start();
        // Checking against the previous test's window keeps the wait going until this program has
        // opened its own window, and Invoke needs a created handle.
        WaitFor(() => GraphicsWindow.Window != previous && GraphicsWindow.Window.IsHandleCreated);
        window = GraphicsWindow.Window;
    }

    public void Dispose()
    {
        // Close must run on the window's thread; Application.Run returns once its form closes,
        // which lets the program thread end before Join.
        window.Invoke(new Action(window.Close));
        program.Join();
    }

    [Fact]
    public void StartShowsAFixedWindowWithSkySunFloorDemonAndGun()
    {
        Assert.Equal(new System.Drawing.Size(600, 400), window.ClientSize);
        Assert.Equal(FormBorderStyle.FixedSingle, window.FormBorderStyle);
        Assert.False(window.MaximizeBox);
        Shape demon = Shapes()[3];
        Assert.InRange(demon.X, 0, 600);
        Assert.Equal(new[]
        {
            "Rectangle LightBlue 0,0 600x333.33",
            "Ellipse Yellow 0,0 150x150",
            "Rectangle Green 0,333.33 600x66.67",
            string.Format(CultureInfo.InvariantCulture, "Rectangle DarkRed {0:0.##},253.33 60x80", demon.X),
            "Rectangle Gray 270,345.83 60x100"
        }, Shapes().Select(Describe));
    }

    [Fact]
    public void LeftAndRightPanSunAndDemonAndWrapPast900()
    {
        Pan(Keys.Left, 20, 15);
        Pan(Keys.Right, -20, -15);
    }

    [Fact]
    public void UpReplacesADemonInTheBulletsColumnAndLeavesOthers()
    {
        Shape demon = Aim(true);
        Shape gun = Shapes()[4];
        // Waiting until one handler is still running keeps the first shot's handler in flight
        // while the second Up is pressed, and that second Up must not add a bullet.
        Press(Keys.Up, 1);
        WaitFor(() => Shapes().Any(IsBullet));
        Press(Keys.Up, 1);
        Assert.Single(Shapes(), IsBullet);
        WaitFor(() => GraphicsWindow.Running == 0);
        Shape[] shapes = Shapes();
        Assert.Equal(5, shapes.Length);
        Assert.DoesNotContain(shapes, IsBullet);
        Assert.DoesNotContain(demon, shapes);
        Assert.Equal("DarkRed", shapes[3].Color.Name);
        // The new demon's bottom edge, Y + 80, lies 0 to 60 below the floor top; the starting
        // demon's edge, 253.33 + 80, is exactly on it.
        Assert.InRange(shapes[3].Y + 80 - Floor, 0, 60);
        Assert.Equal("Gray", shapes[4].Color.Name);
        // A new gun object still at index 4, after the new demon, shows the gun was added again
        // behind it.
        Assert.NotSame(gun, shapes[4]);

        demon = Aim(false);
        string[] before = Shapes().Select(Describe).ToArray();
        // Out of the column the shot misses: the same demon stays, and every shape matches its
        // earlier description.
        Press(Keys.Up);
        Assert.Same(demon, Shapes()[3]);
        Assert.Equal(before, Shapes().Select(Describe));
    }

    [Fact]
    public void OtherKeysChangeNothing()
    {
        string[] before = Shapes().Select(Describe).ToArray();
        Press(Keys.Down);
        Press(Keys.A);
        Assert.Equal(before, Shapes().Select(Describe));
    }

    private void Pan(Keys key, double sunStep, double demonStep)
    {
        Shape sun = Shapes()[1];
        Shape demon = Shapes()[3];
        bool sunWrapped = false;
        bool demonWrapped = false;
        for (int i = 0; i < 200 && !(sunWrapped && demonWrapped); i++)
        {
            double sunX = sun.X;
            double demonX = demon.X;
            Press(key);
            sunWrapped |= Moved(sunX, sun.X, sunStep);
            demonWrapped |= Moved(demonX, demon.X, demonStep);
        }
        Assert.True(sunWrapped && demonWrapped);
    }

    private static bool Moved(double before, double after, double step)
    {
        // A shape more than 900 along the direction of travel wraps. With step 20 a sun at 920
        // goes to -900 + 20 = -880, and with step -20 a sun at -920 goes to 880; otherwise the
        // shape moves by step.
        bool wraps = before * System.Math.Sign(step) > 900;
        Assert.Equal(wraps ? -900 * System.Math.Sign(step) + step : before + step, after, 6);
        return wraps;
    }

    // Brings the demon into the bullet's column (x from 232.5 to 300) or out of it.
    private Shape Aim(bool inColumn)
    {
        Shape demon = Shapes()[3];
        // A press moves the demon 15 and the column is 67.5 wide, so heading toward 266 can't skip
        // over it; to leave, the same choice carries it out across the far edge.
        for (int i = 0; i < 100 && (demon.X > 232.5 && demon.X < 300) != inColumn; i++)
        {
            Press(demon.X < 266 ? Keys.Left : Keys.Right);
        }
        return demon;
    }

    private void Press(Keys key, int running = 0)
    {
        // OnKeyDown is protected, so reflection calls it on the window's thread; Invoke returns
        // once it has, while any handler it starts keeps running.
        window.Invoke(new Action(() => typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(window, new object[] { new KeyEventArgs(key) })));
        WaitFor(() => GraphicsWindow.Running == running);
    }

    private Shape[] Shapes()
    {
        lock (window.Shapes)
        {
            // The copy is made under the lock that Change and OnPaint take, so no handler changes
            // the list mid-read.
            return window.Shapes.ToArray();
        }
    }

    private static bool IsBullet(Shape shape)
    {
        // Width 15 tells the bullet apart from the sun, the other ellipse, which is 150 wide.
        return shape.Ellipse && shape.Width == 15;
    }

    private static string Describe(Shape shape)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2:0.##},{3:0.##} {4:0.##}x{5:0.##}",
            shape.Ellipse ? "Ellipse" : "Rectangle", shape.Color.Name, shape.X, shape.Y, shape.Width, shape.Height);
    }

    private static void WaitFor(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.Elapsed.TotalSeconds < 60, "timed out");
            Thread.Sleep(1);
        }
    }
}
