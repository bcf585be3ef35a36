// Stand-in for the Small Basic library, which no registry serves: only the members that the
// game calls, written from its calls and comments.
using System.Globalization;

#pragma warning disable 660, 661

namespace Microsoft.SmallBasic.Library
{
    public struct Primitive
    {
        private readonly string text;

        private Primitive(string text)
        {
            this.text = text;
        }

        internal double Number
        {
            get
            {
                double number;
                double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                return number;
            }
        }

        public override string ToString()
        {
            return text ?? "";
        }

        public static implicit operator Primitive(string text)
        {
            return new Primitive(text);
        }

        public static implicit operator Primitive(double number)
        {
            return new Primitive(number.ToString("R", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Both sides are always read as numbers, so text that is not a number counts as 0; Small
        /// Basic joins the two texts instead when they are not numbers.
        /// </summary>
        public static Primitive operator +(Primitive a, Primitive b)
        {
            return a.Number + b.Number;
        }

        public static Primitive operator -(Primitive a, Primitive b)
        {
            return a.Number - b.Number;
        }

        public static Primitive operator *(Primitive a, Primitive b)
        {
            return a.Number * b.Number;
        }

        public static Primitive operator /(Primitive a, Primitive b)
        {
            return a.Number / b.Number;
        }

        public static Primitive operator >(Primitive a, Primitive b)
        {
            return Truth(a.Number > b.Number);
        }

        public static Primitive operator <(Primitive a, Primitive b)
        {
            return Truth(a.Number < b.Number);
        }

        public static Primitive operator ==(Primitive a, Primitive b)
        {
            return Truth(a.ToString() == b.ToString());
        }

        public static Primitive operator !=(Primitive a, Primitive b)
        {
            return Truth(a.ToString() != b.ToString());
        }

        public static Primitive op_And(Primitive a, Primitive b)
        {
            return Truth(ConvertToBoolean(a) && ConvertToBoolean(b));
        }

        public static bool ConvertToBoolean(Primitive value)
        {
            return value.ToString() == "True";
        }

        private static Primitive Truth(bool value)
        {
            return value ? "True" : "False";
        }
    }
}
