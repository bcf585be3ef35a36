// Stand-in for the rest of the Small Basic library that the game calls: random numbers, delays,
// the text window and the program's start and end.
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.SmallBasic.Library
{
    public static class Math
    {
        private static readonly System.Random random = new System.Random();

        public static Primitive GetRandomNumber(Primitive maxNumber)
        {
            lock (random)
            {
                return random.Next((int)maxNumber.Number + 1);
            }
        }
    }

    public static class Program
    {
        public static void Delay(Primitive milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            Thread.Sleep((int)milliseconds.Number);
            while (watch.Elapsed.TotalMilliseconds < milliseconds.Number)
            {
                Thread.Yield();
            }
        }
    }

    public static class TextWindow
    {
        public static void PauseIfVisible()
        {
        }
    }
}

namespace Microsoft.SmallBasic.Library.Internal
{
    public static class SmallBasicApplication
    {
        public static void BeginProgram()
        {
            GraphicsWindow.Open();
        }

        public static void EndProgram()
        {
            Application.Run(GraphicsWindow.Window);
        }
    }
}
