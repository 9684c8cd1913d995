namespace CatiaAider.Modules.GearDesignModule.Models
{
    /// <summary>
    /// Kết quả các kích thước hình học chung của 1 bánh răng trong cặp.
    /// </summary>
    public class GearDimensionResult
    {
        /// <summary>
        /// Số răng <c>z</c>.
        /// </summary>
        public int ToothCount { get; set; }

        /// <summary>
        /// Số răng tương đương <c>zv</c>.
        /// </summary>
        public double VirtualToothCount { get; set; }

        /// <summary>
        /// Đường kính vòng chia <c>d</c>.
        /// </summary>
        public double PitchDiameter { get; set; }

        /// <summary>
        /// Đường kính vòng đỉnh <c>da</c>.
        /// </summary>
        public double TipDiameter { get; set; }

        /// <summary>
        /// Đường kính vòng đáy <c>df</c>.
        /// </summary>
        public double RootDiameter { get; set; }

        /// <summary>
        /// Chiều cao đầu răng <c>ha</c>.
        /// </summary>
        public double Addendum { get; set; }

        /// <summary>
        /// Chiều cao chân răng <c>hf</c>.
        /// </summary>
        public double Dedendum { get; set; }

        /// <summary>
        /// Chiều cao răng tổng <c>h</c>.
        /// </summary>
        public double ToothHeight { get; set; }

        /// <summary>
        /// Góc <c>Aat</c>.
        /// </summary>
        public double TipPressureAngle { get; set; }

        /// <summary>
        /// Giá trị <c>sh</c>.
        /// </summary>
        public double ProfileShift { get; set; }

        /// <summary>
        /// Giá trị <c>hh</c>.
        /// </summary>
        public double HeightOffset { get; set; }

        /// <summary>
        /// Chiều dày cung răng tại đường chia <c>sch</c>.
        /// </summary>
        public double ChordThickness { get; set; }

        /// <summary>
        /// Chiều cao dây cung <c>hch</c>.
        /// </summary>
        public double ChordHeight { get; set; }

        /// <summary>
        /// Số răng đo pháp tuyến <c>K</c>.
        /// </summary>
        public int SpanTeethCount { get; set; }

        /// <summary>
        /// Kích thước đo <c>Wk</c>.
        /// </summary>
        public double SpanMeasurement { get; set; }
    }
}
