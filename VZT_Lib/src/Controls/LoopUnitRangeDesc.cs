using BriviNo.Extensions;

namespace VZT_Lib.Controls
{
    /// <summary>
    /// A unit range of a current loop: the shown values Minimum..Maximum map linearly to the raw
    /// loop byte RawMinimum..RawMaximum. Example: "0-6 bar" maps 0..6 bar to 40..200.
    /// </summary>
    public class LoopUnitRangeDesc
    {
        public string Name { get; }
        public string Unit { get; }
        /// <summary>
        /// Value set when this range is chosen.
        /// </summary>
        public decimal ValueDefault { get; }
        public decimal Minimum { get; }
        public decimal Maximum { get; }
        public int RawMinimum { get; }
        public int RawMaximum { get; }
        /// <summary>
        /// Values of the preset buttons.
        /// </summary>
        public decimal[] Presets { get; }

        public LoopUnitRangeDesc(string _Name, string _Unit, decimal _ValueDefault, decimal _Minimum, decimal _Maximum, int _RawMinimum, int _RawMaximum, decimal[] _Presets)
        {
            Name = _Name;
            Unit = _Unit;
            ValueDefault = _ValueDefault;
            Minimum = _Minimum;
            Maximum = _Maximum;
            RawMinimum = _RawMinimum;
            RawMaximum = _RawMaximum;
            Presets = _Presets;
        }

        public int ToRaw(decimal _Value) => _Value.Transform(Maximum, Minimum, RawMaximum, RawMinimum);

        public decimal FromRaw(int _Raw) => _Raw.TransformToDecimal(RawMaximum, RawMinimum, (int)Maximum, (int)Minimum);

        /// <summary>
        /// The name is what the unit list shows.
        /// </summary>
        public override string ToString() => Name;
    }
}
