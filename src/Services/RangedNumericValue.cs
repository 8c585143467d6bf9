namespace WorkParamConfigToolWPF.Services
{
    /// <summary>
    /// A ranged numeric parameter value with its range and step. Two values with the same numbers
    /// are equal, so they count as one when the most used value is looked for.
    /// </summary>
    public record RangedNumericValue
    {
        public double Value { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public double StepSize { get; set; }
    }
}
