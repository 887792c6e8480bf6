using System.ComponentModel;

namespace TormeVia.SDK
{
    public enum OrderControl
    {
        /// <summary>
        /// Yêu cầu trả kết quả
        /// </summary>
        [Description("Yêu cầu trả kết quả")]
        NW,

        /// <summary>
        /// Hủy yêu cầu trả kết quả
        /// </summary>
        [Description("Hủy yêu cầu trả kết quả")]
        CA,

        /// <summary>
        /// Thiết lập lịch chạy (hàng đợi)
        /// </summary>
        [Description("Thiết lập lịch chạy (hàng đợi)")]
        SC
    }

    /// <summary>
    /// Mức độ ưu tiên của dịch vụ cận lâm sàng
    /// </summary>
    public enum DoUuTien
    {
        /// <summary>
        /// Thường quy
        /// </summary>
        [Description("Thường quy")]
        R,

        /// <summary>
        /// Cấp cứu
        /// </summary>
        [Description("Cấp cứu")]
        S
    }

    /// <summary>
    /// Loại bệnh nhân
    /// </summary>
    public enum LoaiBenhNhan
    {
        /// <summary>
        /// Nội trú
        /// </summary>
        [Description("Nội trú")]
        I,

        /// <summary>
        /// Ngoại trú
        /// </summary>
        [Description("Ngoại trú")]
        O,

        /// <summary>
        /// Cấp cứu
        /// </summary>
        [Description("Cấp cứu")]
        E
    }

    /// <summary>
    /// Phương thức di chuyển của bệnh nhân
    /// </summary>
    public enum PhuongThucDiChuyen
    {
        CART,

        PORT,

        /// <summary>
        /// Đi bộ
        /// </summary>
        WALK,

        /// <summary>
        /// Xe lăn
        /// </summary>
        WHLC
    }

    /// <summary>
    /// Trạng thái chỉ định 
    /// </summary>
    public enum OrderStatus
    {
        RC,
        PA,
        IP,
        CM,
        DC,
        OC,
        SC
    }

    public enum Status
    {
        ThanhCong,
        Loi
    }
}
