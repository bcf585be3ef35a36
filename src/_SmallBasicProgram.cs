/*
 * Builds a fixed 600 by 400 Small Basic scene of sky, sun, floor, a demon and a gun, then hands
 * all further play to the key handler. Up fires a single bullet from the gun's centre, which
 * creeps upward until it reaches the demon's starting height. Wherever the bullet overlaps the
 * demon, the demon is respawned. Left and Right shift the sun and the demon sideways, wrapping
 * them between -900 and 900. All state lives in static fields shared by the setup, the handler and
 * the respawn routine.
 */
using Microsoft.SmallBasic.Library;
using Microsoft.SmallBasic.Library.Internal;

internal sealed class _SmallBasicProgram
{
    private static Primitive janelaaltura;
    private static Primitive janelalargura;
    private static Primitive fundoaltura;
    private static Primitive fundolargura;
    private static Primitive fundo;
    private static Primitive soldiametro;
    private static Primitive sol;
    private static Primitive posicaosolx;
    private static Primitive posicaosoly;
    private static Primitive pisoaltura;
    private static Primitive pisolargura;
    private static Primitive piso;
    private static Primitive posicaopisoy;
    private static Primitive demonaltura;
    private static Primitive demonlargura;
    private static Primitive posicaodemonx;
    private static Primitive posicaodemony;
    private static Primitive demon;
    private static Primitive armaaltura;
    private static Primitive armalargura;
    private static Primitive arma;
    private static Primitive posicaoarmax;
    private static Primitive posicaoarmay;
    private static Primitive armaswitch;
    private static Primitive lastkey;
    /// <summary>
    /// Holds "True" while a bullet is in flight and "False" after it is removed, so keydown allows
    /// only one bullet at a time.
    /// </summary>
    private static Primitive bulletswitch;
    private static Primitive bulletdiametro;
    private static Primitive bullet;
    private static Primitive posicaobulletx;
    private static Primitive posicaobullety;
    /// <summary>
    /// Height the bullet must rise to before its loop ends.
    /// </summary>
    private static Primitive posicaobulletymax;
    /// <summary>
    /// Random downward offset, 1 to 60, that spawndemon adds to a new demon's top.
    /// </summary>
    private static Primitive posicaodemonyb;

    [System.STAThread]
    private static void Main()
    {
        _Main();
    }

    internal static void _Main()
    {
        SmallBasicApplication.BeginProgram();

        // Intro and parameters stuffs.
        janelaaltura = 400;
        janelalargura = 600;
        GraphicsWindow.CanResize = "False";
        GraphicsWindow.Height = janelaaltura;
        GraphicsWindow.Width = janelalargura;

        // Definind background
        fundoaltura = janelaaltura / 1.2;
        fundolargura = janelalargura;
        GraphicsWindow.BrushColor = "LightBlue";
        fundo = Shapes.AddRectangle(fundolargura, fundoaltura);

        // definind SUN
        soldiametro = 150;
        GraphicsWindow.BrushColor = "Yellow";
        sol = Shapes.AddEllipse(soldiametro, soldiametro);
        posicaosolx = 0;
        posicaosoly = 0;
        Shapes.Move(sol, posicaosolx, posicaosoly);

        // Definind floor size and shape
        pisoaltura = janelaaltura - fundoaltura;
        pisolargura = janelalargura;
        GraphicsWindow.BrushColor = "Green";
        piso = Shapes.AddRectangle(pisolargura, pisoaltura);
        posicaopisoy = janelaaltura - pisoaltura;
        Shapes.Move(piso, 0, posicaopisoy);

        // Definind the demons`s size and position
        demonaltura = 80;
        demonlargura = 60;
        // GetRandomNumber yields a whole number from 1 to 600, so the demon can start partly off
        // the right edge.
        posicaodemonx = Math.GetRandomNumber(janelalargura);
        // Rests the 80 high demon on the floor, with its top at about 333.3 - 80 = 253.3.
        posicaodemony = posicaopisoy - demonaltura;
        GraphicsWindow.BrushColor = "DarkRed";
        demon = Shapes.AddRectangle(demonlargura, demonaltura);
        Shapes.Move(demon, posicaodemonx, posicaodemony);

        // dING A GUN! WHAT A GREAT IDEA
        armaaltura = 100;
        armalargura = 60;
        GraphicsWindow.BrushColor = "Gray";
        arma = Shapes.AddRectangle(armalargura, armaaltura);
        // Centres the gun at 300 - 30 = 270. Its top sits 12.5 below the floor line, so part of it
        // hangs below the window.
        posicaoarmax = janelalargura / 2 - armalargura / 2;
        posicaoarmay = posicaopisoy + armaaltura / 8;
        Shapes.Move(arma, posicaoarmax, posicaoarmay);

        armaswitch = 1;

        // From here on all movement and shooting happen in keydown.
        GraphicsWindow.KeyDown += keydown;

        TextWindow.PauseIfVisible();
        SmallBasicApplication.EndProgram();
    }

    internal static void keydown()
    {
        lastkey = GraphicsWindow.LastKey;
        if (Primitive.ConvertToBoolean(lastkey == "Up"))
        {
            if (Primitive.ConvertToBoolean(bulletswitch == "True"))
            {
            }
            else
            {
                bulletswitch = "True";
                bulletdiametro = 15;
                GraphicsWindow.BrushColor = "Gray";
                bullet = Shapes.AddEllipse(bulletdiametro, bulletdiametro);
                // Centres the bullet on the gun at 270 + 30 - 7.5 = 292.5, starting just above the
                // gun at about 330.8.
                posicaobulletx = posicaoarmax + armalargura / 2 - bulletdiametro / 2;
                posicaobullety = posicaoarmay - bulletdiametro;
                Shapes.Move(bullet, posicaobulletx, posicaobullety);

                // Captured once, so a demon respawned during flight does not change where the
                // bullet stops.
                posicaobulletymax = posicaodemony;
                // Each step waits 0.1 ms and rises 0.01 pixel, so the roughly 77.5 pixel climb to
                // the first demon's top takes about 7750 steps. The handler does not return until
                // the climb ends.
                while (Primitive.ConvertToBoolean(posicaobullety > posicaobulletymax))
                {
                    Program.Delay(.1);
                    posicaobullety = posicaobullety - 0.01;
                    Shapes.Move(bullet, posicaobulletx, posicaobullety);
                    // A hit needs the demon in the bullet's column and the bullet not yet risen
                    // past the demon's top, since a new demon can land lower than the old one.
                    if (Primitive.ConvertToBoolean(Primitive.op_And(Primitive.op_And(
                        posicaobulletx + bulletdiametro / 2 > posicaodemonx,
                        posicaobulletx < posicaodemonx + demonlargura),
                        posicaobullety + bulletdiametro > posicaodemony)))
                    {
                        Shapes.Remove(demon);
                        spawndemon();
                    }
                }

                // Clearing the flag after removal lets the next Up press fire again.
                Shapes.Remove(bullet);
                bulletswitch = "False";
            }
        }
        else if (Primitive.ConvertToBoolean(lastkey == "Left"))
        {
            // Left moves the sun right by 20 and the demon by 15, so the two drift apart as they
            // move.
            posicaosolx = posicaosolx + 20;
            Shapes.Move(sol, posicaosolx, posicaosoly);
            // The wrap is checked after the move, so a position past 900 is shown once, and the
            // jump to -900 appears on the next press.
            if (Primitive.ConvertToBoolean(posicaosolx > janelalargura * 1.5))
            {
                posicaosolx = janelalargura * -1.5;
            }
            posicaodemonx = posicaodemonx + 15;
            Shapes.Move(demon, posicaodemonx, posicaodemony);
            if (Primitive.ConvertToBoolean(posicaodemonx > janelalargura * 1.5))
            {
                posicaodemonx = janelalargura * -1.5;
            }
        }
        else if (Primitive.ConvertToBoolean(lastkey == "Right"))
        {
            // Right mirrors Left, moving both shapes leftward and wrapping from below -900 to 900.
            posicaosolx = posicaosolx - 20;
            Shapes.Move(sol, posicaosolx, posicaosoly);
            if (Primitive.ConvertToBoolean(posicaosolx < janelalargura * -1.5))
            {
                posicaosolx = janelalargura * 1.5;
            }
            posicaodemonx = posicaodemonx - 15;
            Shapes.Move(demon, posicaodemonx, posicaodemony);
            if (Primitive.ConvertToBoolean(posicaodemonx < janelalargura * -1.5))
            {
                posicaodemonx = janelalargura * 1.5;
            }
        }
    }

    /// <summary>
    /// Runs on each hit after the old demon is removed. It places a new demon at a random x, up to
    /// 60 pixels lower than the resting height, then rebuilds the gun.
    /// </summary>
    internal static void spawndemon()
    {
        // dING A NEW demon
        GraphicsWindow.BrushColor = "DarkRed";
        demon = Shapes.AddRectangle(demonlargura, demonaltura);
        posicaodemonx = Math.GetRandomNumber(janelalargura);
        posicaodemonyb = Math.GetRandomNumber(demonlargura);
        // For example, an offset of 30 puts the top at about 253.3 + 30 = 283.3, sinking the demon
        // partly into the floor.
        posicaodemony = posicaopisoy - demonaltura + posicaodemonyb;
        Shapes.Move(demon, posicaodemonx, posicaodemony);
        // Removing and re-adding the gun puts it after the new demon in drawing order, so the gun
        // is drawn over a demon that overlaps it.
        Shapes.Remove(arma);
        // dING A GUN! WHAT A GREAT IDEA
        GraphicsWindow.BrushColor = "Gray";
        arma = Shapes.AddRectangle(armalargura, armaaltura);
        Shapes.Move(arma, posicaoarmax, posicaoarmay);
    }
}
