/*
 * Two plain data holders with no behavior: Output reports the outcome of an operation as a success
 * flag, a message, an exception and an untyped payload, while HL7PACS carries a flat set of
 * identifiers, names, codes and dates as get/set properties over private backing fields. Nothing
 * validates, converts or links the values, so every setter accepts anything, null included, and a
 * caller must fill the fields it needs before passing the object on. Because Output.Data is typed
 * Object, an HL7PACS instance can be carried inside an Output.
 */
using System;
using Newtonsoft.Json;
using System.Linq.Expressions;

namespace TormeVia.SDK
{
	/// <summary>
	/// JsonObjectAttribute is left at its default opt-out mode, so Newtonsoft.Json writes every
	/// public property here under its own name, and the private backing fields are not written.
	/// </summary>
	[JsonObjectAttribute]
	public class Output
	{
		private bool _Success;
		public bool Success
		{
			get { return _Success; }
			set { _Success = value; }
		}

		private string _Message;
		public string Message
		{
			get { return _Message; }
			set { _Message = value; }
		}

		/// <summary>
		/// Holds the exception of a failed call and stays null unless a caller sets it; Success is
		/// not derived from it, so callers set both themselves.
		/// </summary>
		private System.Exception _Error;
		public System.Exception Error
		{
			get { return _Error; }
			set { _Error = value; }
		}

		/// <summary>
		/// Typed Object, so any payload fits. When Newtonsoft.Json reads this back without type
		/// information, a JSON object or array arrives as a JToken-based value rather than as the
		/// type that was written.
		/// </summary>
		private Object _Data;
		public Object Data
		{
			get { return _Data; }
			set { _Data = value; }
		}

	}
	/// <summary>
	/// Lớp đối tượng mục bệnh nhân
	/// </summary>
	public  class HL7PACS
	{
		/// <summary>
		/// This class has no JSON attribute, but Newtonsoft.Json still writes its public properties
		/// under their exact names by default. The mixed camelCase and PascalCase names below
		/// therefore appear unchanged in the output.
		/// </summary>
		private string _modality;
		public string modality
		{
			get { return _modality; }
			set { _modality = value; }
		}
		private string _tenPhanMemHIS;
		public string tenPhanMemHIS
		{
			get { return _tenPhanMemHIS; }
			set { _tenPhanMemHIS = value; }
		}
		private string _tenPhanMemPACS;
		public string tenPhanMemPACS
		{
			get { return _tenPhanMemPACS; }
			set { _tenPhanMemPACS = value; }
		}
		private string _tenCoSo;
		public string tenCoSo
		{
			get { return _tenCoSo; }
			set { _tenCoSo = value; }
		}
		/// <summary>
		/// Members typed decimal default to 0 when never set, so a stored 0 cannot be told apart
		/// from a missing value; string members default to null instead.
		/// </summary>
		private decimal _idChiDinh;
		public decimal idChiDinh
		{
			get { return _idChiDinh; }
			set { _idChiDinh = value; }
		}
		private string _idBenhNhan;
		public string idBenhNhan
		{
			get { return _idBenhNhan; }
			set { _idBenhNhan = value; }
		}
		private string _hoTenBenhNhan;
		public string hoTenBenhNhan
		{
			get { return _hoTenBenhNhan; }
			set { _hoTenBenhNhan = value; }
		}
		/// <summary>
		/// Enum-typed members default to the underlying value 0 when unset, whether or not that
		/// value is a named member.
		/// </summary>
		private Define.AdministrativeSex _gioiTinh;
		public Define.AdministrativeSex gioiTinh
		{
			get { return _gioiTinh; }
			set { _gioiTinh = value; }
		}
		private decimal _idDotVaoVien;
		public decimal idDotVaoVien
		{
			get { return _idDotVaoVien; }
			set { _idDotVaoVien = value; }
		}
		private string _diaChiBenhNhan;
		public string diaChiBenhNhan
		{
			get { return _diaChiBenhNhan; }
			set { _diaChiBenhNhan = value; }
		}
		/// <summary>
		/// Dates in this class are plain strings with no parsing or format check, so whatever text
		/// the caller stores is passed on unchanged.
		/// </summary>
		private string _ngaySinh;
		public string ngaySinh
		{
			get { return _ngaySinh; }
			set { _ngaySinh = value; }
		}
		private LoaiBenhNhan _loaiBenhNhan;
		public LoaiBenhNhan loaiBenhNhan
		{
			get { return _loaiBenhNhan; }
			set { _loaiBenhNhan = value; }
		}
		private string _phong;
		public string phong
		{
			get { return _phong; }
			set { _phong = value; }
		}
		private string _giuong;
		public string giuong
		{
			get { return _giuong; }
			set { _giuong = value; }
		}
		private string _maBacSiChiDinh;
		public string maBacSiChiDinh
		{
			get { return _maBacSiChiDinh; }
			set { _maBacSiChiDinh = value; }
		}
		private string _hoTenBacSiChiDinh;
		public string hoTenBacSiChiDinh
		{
			get { return _hoTenBacSiChiDinh; }
			set { _hoTenBacSiChiDinh = value; }
		}
		private string _chungChiHanhNghe;
		public string chungChiHanhNghe
		{
			get { return _chungChiHanhNghe; }
			set { _chungChiHanhNghe = value; }
		}
		private string _soVaoVien_STTKham;
		public string soVaoVien_STTKham
		{
			get { return _soVaoVien_STTKham; }
			set { _soVaoVien_STTKham = value; }
		}
		private string _ngayVaoVien;
		public string ngayVaoVien
		{
			get { return _ngayVaoVien; }
			set { _ngayVaoVien = value; }
		}
		private string _maVienPhiChiDinh;
		public string maVienPhiChiDinh
		{
			get { return _maVienPhiChiDinh; }
			set { _maVienPhiChiDinh = value; }
		}
		private string _tenVienPhiChiDinh;
		public string tenVienPhiChiDinh
		{
			get { return _tenVienPhiChiDinh; }
			set { _tenVienPhiChiDinh = value; }
		}
		private string _sttLayMau_ChiDinh;
		public string sttLayMau_ChiDinh
		{
			get { return _sttLayMau_ChiDinh; }
			set { _sttLayMau_ChiDinh = value; }
		}
		private string _maChanDoan;
		public string maChanDoan
		{
			get { return _maChanDoan; }
			set { _maChanDoan = value; }
		}
		private string _chanDoan;
		public string chanDoan
		{
			get { return _chanDoan; }
			set { _chanDoan = value; }
		}
		private DoUuTien _doUuTien;
		public DoUuTien doUuTien
		{
			get { return _doUuTien; }
			set { _doUuTien = value; }
		}
		private PhuongThucDiChuyen _phuongThucDiChuyen;
		public PhuongThucDiChuyen phuongThucDiChuyen
		{
			get { return _phuongThucDiChuyen; }
			set { _phuongThucDiChuyen = value; }
		}
		private string _doiTuongBenhNhan;
		public string doiTuongBenhNhan
		{
			get { return _doiTuongBenhNhan; }
			set { _doiTuongBenhNhan = value; }
		}
		private string _noiLamViec;
		public string noiLamViec
		{
			get { return _noiLamViec; }
			set { _noiLamViec = value; }
		}
		private string _maKhoaPhong;
		public string maKhoaPhong
		{
			get { return _maKhoaPhong; }
			set { _maKhoaPhong = value; }
		}
		private string _tenKhoaPhong;
		public string tenKhoaPhong
		{
			get { return _tenKhoaPhong; }
			set { _tenKhoaPhong = value; }
		}
		private string _soTheBHYT;
		public string soTheBHYT
		{
			get { return _soTheBHYT; }
			set { _soTheBHYT = value; }
		}
		private string _maNoiDKKCBBHYT;
		public string maNoiDKKCBBHYT
		{
			get { return _maNoiDKKCBBHYT; }
			set { _maNoiDKKCBBHYT = value; }
		}
		private string _tenNoiDKKCBBHYT;
		public string tenNoiDKKCBBHYT
		{
			get { return _tenNoiDKKCBBHYT; }
			set { _tenNoiDKKCBBHYT = value; }
		}
		private string _ngayBatDauCoGiaTriCuaThe;
		public string ngayBatDauCoGiaTriCuaThe
		{
			get { return _ngayBatDauCoGiaTriCuaThe; }
			set { _ngayBatDauCoGiaTriCuaThe = value; }
		}
		private string _ngayHetHanCuaThe;
		public string ngayHetHanCuaThe
		{
			get { return _ngayHetHanCuaThe; }
			set { _ngayHetHanCuaThe = value; }
		}
		private string _maPhongThucHien;
		public string maPhongThucHien
		{
			get { return _maPhongThucHien; }
			set { _maPhongThucHien = value; }
		}
		private string _tenPhongThucHien;
		public string tenPhongThucHien
		{
			get { return _tenPhongThucHien; }
			set { _tenPhongThucHien = value; }
		}

		private string _CccdNumber;
		public string CccdNumber
		{
			get { return _CccdNumber; }
			set { _CccdNumber = value; }
		}
		private string _PhoneNumber;
		public string PhoneNumber
		{
			get { return _PhoneNumber; }
			set { _PhoneNumber = value; }
		}
		private string _SmartCardNumber;
		public string SmartCardNumber
		{
			get { return _SmartCardNumber; }
			set { _SmartCardNumber = value; }
		}

		/// <summary>
		/// This is the one DateTime-typed member, and it is nullable, so an unset value stays null
		/// instead of becoming DateTime.MinValue.
		/// </summary>
		private DateTime? _thoiGianChiDinh;
		public DateTime? thoiGianChiDinh
		{
			get { return _thoiGianChiDinh; }
			set { _thoiGianChiDinh = value; }
		}

		private string _EnteringDevice;
		public string EnteringDevice
		{
			get { return _EnteringDevice; }
			set { _EnteringDevice = value; }
		}
	}
}
