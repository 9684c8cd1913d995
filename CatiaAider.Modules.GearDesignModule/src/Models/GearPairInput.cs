namespace CatiaAider.Modules.GearDesignModule.Models
{
    /// <summary>
    /// Nhóm tham số điều khiển và input cơ bản cho tính toán cặp bánh răng.
    /// </summary>
    public class GearPairInput
    {
        /// <summary>
        /// Dạng nối trục: ngoài, trong, hoặc rack.
        /// </summary>
        public MeshType Mesh { get; set; }

        /// <summary>
        /// Chế độ khoảng cách trục.
        /// ExactA -> `a` xác định `xSum`; FreeA -> `xSum` xác định `a`.
        /// </summary>
        public CenterDistanceMode AMode { get; set; }

        /// <summary>
        /// Module pháp tuyến <c>Mn</c>.
        /// </summary>
        public double NormalModule { get; set; }

        /// <summary>
        /// Profile angle of the mating conjugate rack in normal section AlphaN.
        /// </summary>
        public double AlphaN { get; set; }

        /// <summary>
        /// Góc xoắn <c>?</c>.
        /// </summary>
        public double Beta { get; set; }

        /// <summary>
        /// Hệ số đỉnh rack nguồn <c>haStar</c>.
        /// </summary>
        public double HaStar { get; set; }

        /// <summary>
        /// Hệ số khe hở tiêu chuẩn <c>cStar</c>.
        /// </summary>
        public double CStar { get; set; }

        /// <summary>
        /// Bán kính đáy răng nguồn <c>rhoFp</c>.
        /// </summary>
        public double RhoFp { get; set; }

        /// <summary>
        /// Bộ thông số gear 1.
        /// </summary>
        public GearInput Gear1 { get; set; }

        /// <summary>
        /// Bộ thông số gear 2.
        /// </summary>
        public GearInput Gear2 { get; set; }

        /// <summary>
        /// Khoảng cách trục bắt buộc khi <c>AMode = ExactA</c>.
        /// Với gear thường thì phải truyền giá trị này.
        /// </summary>
        public double? ExactA { get; set; }

        /// <summary>
        /// Có dùng biên dạng lượn chân răng hay không.
        /// </summary>
        public bool RootFilletProfile { get; set; }

        /// <summary>
        /// Khoảng cách trục chưa hiệu chỉnh.
        /// </summary>
        public double NonCorrectedCenterDistance { get; set; }

        /// <summary>
        /// Hướng xoắn răng.
        /// </summary>
        public int TwistDirection { get; set; }
    }
}
