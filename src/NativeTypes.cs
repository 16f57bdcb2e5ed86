// The module's native types: each is a native struct that managed code reaches only by pointer and
// byte offset, so none has members. Sizes are given where the code shows them (x86 layouts).
using System.Runtime.InteropServices;

namespace std
{
	/// <summary>
	/// With no fields and no Size, sizeof for these structs is 1 rather than the native size. They
	/// serve only as pointer targets, because pointer arithmetic or copying by value would use that
	/// wrong size.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct _Container_base0 { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct _Container_proxy { }
	/// <summary>
	/// TidyFacetList reads each node's first 4 bytes as the next-node pointer and frees the node
	/// through delete.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct _Fac_node { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct _Facet_base { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct _One_then_variadic_args_t { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct _Ref_count_base { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct _Value_init_tag { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct _Zero_then_variadic_args_t { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aaa { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aab { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aag { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aai { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aaj { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aak { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aal { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aam { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aao { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aaq { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aar { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aas { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aat { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aax { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct abn { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct abo { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct abu { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct abw { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct abx { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aby { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct abz { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aca { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct acb { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct acc { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct acd { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct acg { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ach { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aci { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ack { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct acm { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct acn { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct aco { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct acq { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct acu { }
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct at { }
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct du { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ed { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ew { }
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct ey { }
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct ez { }
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct fb { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct fi { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct fo { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct fz { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct go { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ho { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct hq { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct hz { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ib { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ic { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ii { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct mv { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct nv { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct nw { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct nx { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ny { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ob { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct oc { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct od { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct oe { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct of { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct oh { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct oi { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct oj { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ol { }
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct om { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct oo { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct oq { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ot { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ou { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ow { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ox { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct pa { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct pb { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct pc { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct pd { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct pe { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct pf { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct pg { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ph { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct pi { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct pj { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct pl { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct pm { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct po { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ps { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct pt { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct pw { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct py { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct qa { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct qd { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct qe { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct qp { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct qq { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct qr { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct qt { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct qu { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct qv { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct qx { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct qz { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ra { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct rd { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct re { }
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct sp { }
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct ss { }
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct st { }
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct su { }
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct sv { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct sx { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct sy { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct sz { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ta { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct wm { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct wn { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct xi { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct yk { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct yv { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct yw { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct yx { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct yy { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct yz { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct za { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct zb { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct zd { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct ze { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct zf { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct zg { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct zh { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct zi { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct zk { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct zm { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct zn { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct zp { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct zr { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct zt { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct zv { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct zz { }
}

namespace boost
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct hh { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct none_t
	{
		[StructLayout(LayoutKind.Sequential)]
		internal struct init_tag { }
	}
}
namespace boost.algorithm
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct gw { }
}
namespace boost.algorithm.detail
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct gf { }
}
namespace boost.detail.function
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct function_buffer { }
}
namespace boost.iterators
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct ia { }
}
namespace boost.range_detail
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct hw { }
}
namespace boost.optional_ns
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct in_place_init_t
	{
		[StructLayout(LayoutKind.Sequential)]
		internal struct init_tag { }
	}
	[StructLayout(LayoutKind.Sequential)]
	internal struct in_place_init_if_t
	{
		[StructLayout(LayoutKind.Sequential)]
		internal struct init_tag { }
	}
}

namespace Protocol
{
	/// <summary>
	/// Size fixes sizeof at 520 even with no fields, so pointer steps match the native layout: for
	/// a ChequeSale* p, p + 2 is 1040 bytes past p.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 520)]
	internal struct ChequeSale { }
	[StructLayout(LayoutKind.Sequential, Size = 80)]
	internal struct Contractor { }
	[StructLayout(LayoutKind.Sequential, Size = 48)]
	internal struct Ffd12ChequeSaleData { }
	[StructLayout(LayoutKind.Sequential, Size = 40)]
	internal struct UkraineChequeSaleData { }
	[StructLayout(LayoutKind.Sequential, Size = 72)]
	internal struct FiscalRegisterTaxItem { }
	[StructLayout(LayoutKind.Sequential, Size = 104)]
	internal struct CashRegisterVatData { }
	[StructLayout(LayoutKind.Sequential, Size = 52)]
	internal struct SupportedCommand { }
	[StructLayout(LayoutKind.Sequential, Size = 56)]
	internal struct FiscalRegisterPaymentTypeInfo { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct FiscalTag { }
}

namespace Wrappers
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct CComInit { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct CWsaInit { }
	[StructLayout(LayoutKind.Sequential)]
	internal struct mw
	{
		[StructLayout(LayoutKind.Sequential)]
		internal struct mx { }
	}
	[StructLayout(LayoutKind.Sequential)]
	internal struct mz
	{
		[StructLayout(LayoutKind.Sequential)]
		internal struct na { }
	}
	[StructLayout(LayoutKind.Sequential)]
	internal struct ne
	{
		[StructLayout(LayoutKind.Sequential)]
		internal struct nf { }
	}
	[StructLayout(LayoutKind.Sequential)]
	internal struct nk
	{
		[StructLayout(LayoutKind.Sequential)]
		internal struct nl { }
	}
	[StructLayout(LayoutKind.Sequential)]
	internal struct nz { }
}
namespace ATL
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct CNilStringData { }
}
namespace Device
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct DeviceSettings { }
}
namespace o.__l43
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct xt { }
}
namespace l.__l2
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct xu { }
}
namespace NativeInteropImpl
{
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct CInteropAgent { }
}

/// <summary>
/// sizeof is 24, so stepping a CppString* moves 24 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct CppString { }
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct CppResultVector { }
[StructLayout(LayoutKind.Sequential)]
internal struct CppResultBuffer { }
[StructLayout(LayoutKind.Sequential)]
internal struct CppVectorIterator { }
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct CppVideoInfoVector { }
[StructLayout(LayoutKind.Sequential)]
internal struct CppVideoInfoBuffer { }
/// <summary>
/// Declared without Size, unlike the 48-byte SendPluItemResult below, so only SendPluItemResult
/// pointers step by a real element size.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct SendPluItem { }
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct SendPluItemResult { }
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct VideoDeviceInfoNet { }
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct WeightingResult { }
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct MassaVpmUnmanagedWrapper { }
[StructLayout(LayoutKind.Sequential)]
internal struct NciEcrUnmanagedWrapper { }
/// <summary>
/// NetVideoEventWrapper keeps a pointer to one of these.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct NetVideoManagedImp { }
/// <summary>
/// StopOrderDiffService tests and clears the byte at offset 200, reads the ServiceHost slot at 220
/// and the uploader slot at 224; since 224 + 4 = 228, the uploader slot fills the last four bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 228)]
internal struct CSparkDriver { }
[StructLayout(LayoutKind.Sequential, Size = 168)]
internal struct SparkDriverSettings { }
[StructLayout(LayoutKind.Sequential, Size = 88)]
internal struct PosnetThermalDriverSettings { }
[StructLayout(LayoutKind.Sequential)]
internal struct PowerDeviceDriverImplClr { }
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct ProcessedLine { }
[StructLayout(LayoutKind.Sequential)]
internal struct TFontItem { }
/// <summary>
/// Has no Size, yet ReleaseManagedLock reads an int from its start, so it must only be reached
/// through pointers into native memory.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct ManagedLock { }
/// <summary>
/// 4 bytes: ModuleStart keeps one on the stack, and InitializeModule treats the same address as a
/// LoadErrorHandle, which is also 4 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct LanguageSupport { }
/// <summary>
/// 16 bytes, the size of a GUID.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _GUID { }
[StructLayout(LayoutKind.Sequential)]
internal struct _EXCEPTION_POINTERS { }
[StructLayout(LayoutKind.Sequential)]
internal struct EHExceptionRecord { }
[StructLayout(LayoutKind.Sequential)]
internal struct CInteropAgentCallback { }
/// <summary>
/// InitOrderDiffUploader writes a GCHandle value here as an int, the getters and setter read it,
/// and FreeOrderDiffUploader zeroes it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct OrderDiffUploaderHandle { }
/// <summary>
/// The same kind of 4-byte GCHandle slot, handled by the ServiceHost helpers.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct ServiceHostHandle { }
/// <summary>
/// 4 bytes, like the two handle slots above.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct PosnetThermalHandle { }
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct PowerDeviceHandle { }
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct ScaleDeviceHandle { }

namespace g
{
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct MassaVpmHandle { }
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct NciEcrHandle { }
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct VideoAgentHandle { }
	/// <summary>
	/// InitializeModule casts the LanguageSupport pointer to this type before each
	/// SetLoadErrorMessage call.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct LoadErrorHandle { }
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct CallbackHandle { }
}
