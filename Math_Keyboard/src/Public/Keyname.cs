/*
 * Keyname pairs a key's display label with the text the key commits, and keeps both in the
 * two-element Textets array, which is the only serialized state. Label and Commitment are
 * JSON-ignored views onto indexes 0 and 1, and they raise PropertyChanged when set so bound UI
 * refreshes. A static table supplies the basic keys, and most of their committed texts end in an
 * open parenthesis.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Text.Json;
using System.Text.Json.Serialization;
using Xamarin.Forms;

namespace Math_Keyboard.Public
{
    public partial class Keyname : INotifyPropertyChanged
    {
        /// <summary>
        /// Setting Label or Commitment writes into the existing array in place, but assigning a new
        /// Textets array raises no notification.
        /// </summary>
        [JsonIgnore] public string Label { get { return Textets[0]; } set { Textets[0] = value; OnPropertyChanged(); } }
        [JsonIgnore] public string Commitment { get { return Textets[1]; } set { Textets[1] = value; OnPropertyChanged(); } }
        /// <summary>
        /// Word removes every "(", so "atan2(" becomes "atan2". It is read-only and raises no
        /// change event of its own.
        /// </summary>
        [JsonIgnore] public string Word { get { return Commitment.Replace("(", ""); } }

        public string[] Textets { get; set; } = { "", "" };

        public Keyname() { }
        /// <summary>
        /// Keeps at most the first two strings. With fewer, Textets is shorter, and reading Label
        /// or Commitment then throws IndexOutOfRangeException.
        /// </summary>
        public Keyname(IEnumerable<string> textets) { Textets = textets.Take(2).ToArray(); }
        /// <summary>
        /// Writes into the two-element array that the field initializer creates for each instance.
        /// </summary>
        public Keyname(string textet0, string textet1) { Textets[0] = textet0; Textets[1] = textet1; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
          => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    //Data of the basic "Math_Keyboard" keys
    public partial class Keyname
    {
        /// <summary>
        /// Each entry is label then committed text. Constants such as "pi" commit no parenthesis.
        /// </summary>
        public static readonly Keyname[] BasicKeynames =
        {
                new Keyname("π", "pi"), new Keyname("µ₀", "mu0"), new Keyname("ε₀", "eps0"),
                new Keyname("sin", "sin("), new Keyname("cos", "cos("), new Keyname("tan", "tan("),
                new Keyname("sin⁻¹", "asin("), new Keyname("cos⁻¹", "acos("), new Keyname("tan⁻¹", "atan("),
                new Keyname("tan₂⁻¹", "atan2("), new Keyname("| 𝘹 |", "abs("), new Keyname("√𝘹", "sqrt("),
                new Keyname("ln", "ln("), new Keyname("log", "log("), new Keyname("𝘹²", "sq("),
                new Keyname("𝘦ˣ", "exp("), new Keyname("𝘹ʸ", "pow("), new Keyname("𝘳₁ǁ𝘳₂…", "Pr("),
                new Keyname("→deg", "deg("), new Keyname("→rad", "rad("), new Keyname("G→dB", "dB("),
                new Keyname("G→dB₂₀", "dB20("), new Keyname("dB→G", "G10("), new Keyname("dB₂₀→G", "G20("),
                new Keyname("Vᴛ(°K)", "VT("), new Keyname("J(𝘹,𝘺)", "J("), new Keyname("J(𝘳,𝜃)", "Jp("),
                new Keyname("re(𝘻)", "Jre("), new Keyname("im(𝘻)", "Jim("), new Keyname("| 𝘻 |", "Jabs("),
                new Keyname("∠𝘻", "Jarg("), new Keyname("Jsin", "Jsin("), new Keyname("Jcos", "Jcos("),
                new Keyname("Jtan", "Jtan("), new Keyname("Jsin⁻¹", "Jasin("), new Keyname("Jcos⁻¹", "Jacos("),
                new Keyname("Jtan⁻¹", "Jatan("), new Keyname("1/𝘻", "Jrcp("), new Keyname("√𝘻", "Jsqrt("),
                new Keyname("Jln", "Jln("), new Keyname("𝘻²", "Jsq("), new Keyname("𝘦ᶻ", "Jexp("),
                new Keyname("𝘻₁ᶻ", "Jpow("), new Keyname("𝘻₁ǁ𝘻₂…", "JPr(")
            };
    }
}
