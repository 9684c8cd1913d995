namespace CatiaAider.Modules.GearDesignModule.Models
{
    /// <summary>
    /// Kiểu cặp bánh răng trụ được hỗ trợ trong module tính toán.
    /// </summary>
    public enum MeshType
    {
        /// <summary>
        /// Cặp bánh răng ngoài: hai bánh cùng răng ngoài.
        /// </summary>
        External,

        /// <summary>
        /// Cặp bánh răng trong: bánh dẫn là răng trong, bánh bị dẫn là răng ngoài.
        /// </summary>
        Internal,

        /// <summary>
        /// Cặp bánh răng thanh răng.
        /// </summary>
        Rack
    }

    /// <summary>
    /// Chế độ tính cho khoảng cách trục trong cặp bánh răng hình trụ.
    /// </summary>
    public enum CenterDistanceMode
    {
        /// <summary>
        /// <c>a</c> là đầu vào; <c>xSum</c> được suy ra từ <c>a</c>.
        /// </summary>
        ExactA,

        /// <summary>
        /// <c>xSum</c> là đầu vào; <c>a</c> được tính từ <c>xSum</c>.
        /// </summary>
        FreeA
    }
}
