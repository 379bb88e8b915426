/*
 * Filter option with id, name and type text, plus a switch color that defaults to the hex color
 * #10b6ff.
 */
using System;
using Xamarin.Forms;

namespace ElvaRa.Models
{
    public class Filter
    {
        public string ID
        { get; set; }
        public string Name
        { get; set; }
        public string Type
        { get; set; }
        public Color switchColor { get; set; } = Color.FromHex("#10b6ff");
    }
}
