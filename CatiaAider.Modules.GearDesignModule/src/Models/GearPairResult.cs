namespace CatiaAider.Modules.GearDesignModule.Models
{
    /// <summary>
    /// Kết quả tính cặp bánh răng, tách riêng theo từng bánh để sau này dùng cho module model.
    /// </summary>
    public class GearPairResult
    {
        /// <summary>
        /// Module ngang <c>mt</c>.
        /// </summary>
        public double TransverseModule { get; set; }

        /// <summary>
        /// Góc áp lực ngang của rack tham chiếu ở mặt mút <c>ßt</c>.
        /// </summary>
        public double AlphaT { get; set; }

        /// <summary>
        /// Góc áp lực ngang tổ hợp giữa bánh và rack <c>?t'</c>.
        /// </summary>
        public double AlphaTPrime { get; set; }

        /// <summary>
        /// Góc nghiêng cở sở ở mặt trụ cơ sở <c>?b</c>.
        /// </summary>
        public double BetaB { get; set; }

        /// <summary>
        /// Khoảng cách trục gốc <c>a0</c> (giữa các trục quay của bánh răng).
        /// </summary>
        public double NominalCenterDistance { get; set; }

        /// <summary>
        /// Khoảng cách trục chạy <c>a</c> (giữa các trục quay của bánh răng).
        /// </summary>
        public double CenterDistance { get; set; }

        /// <summary>
        /// Chỉ có khi dùng FreeA mode.
        /// </summary>
        public double CenterDistanceFactor { get; set; }

        /// <summary>
        /// Chỉ có khi dùng ExactA mode.
        /// </summary>
        public double CenterDistanceAdjustment { get; set; }

        /// <summary>
        /// Tổng hệ số dịch chỉnh <c>u</c>.
        /// </summary>
        public double TotalProfileShift { get; set; }

        /// <summary>
        /// Hệ số trùng ăn mặt mút <c>?a</c>.
        /// </summary>
        public double EpsAlpha { get; set; }

        /// <summary>
        /// Hệ số trùng ăn dọc trục <c>?b</c>.
        /// </summary>
        public double EpsBeta { get; set; }

        /// <summary>
        /// Hệ số trùng ăn không gian <c>?g</c>.
        /// </summary>
        public double EpsilonTotal { get; set; }

        /// <summary>
        /// Kết quả kích thước bánh 1.
        /// </summary>
        public GearDimensionResult Gear1 { get; set; }

        /// <summary>
        /// Kết quả kích thước bánh 2.
        /// </summary>
        public GearDimensionResult Gear2 { get; set; }
    }
}
