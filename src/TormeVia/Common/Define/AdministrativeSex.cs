/*
 * Lists patient sex codes as single-letter enum members, each carrying a Vietnamese display label
 * in its Description attribute.
 */
using System.ComponentModel;

namespace TormeVia.Define
{
    /// <summary>
    /// Giới tính của bệnh nhân
    /// </summary>
    public enum AdministrativeSex
    {
        [Description("Nữ")]
        F,
        [Description("Nam")]
        M,
        [Description("Khác")]
        O,
        [Description("Không xác định")]
        U,
        [Description("Không rõ ràng")]
        A,
        [Description("Không áp dụng")]
        N
    }

}
