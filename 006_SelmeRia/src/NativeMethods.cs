/*
 * Declares delegate types that give each native JNI method shape a managed signature, so that a
 * managed method can be bound to a Java native entry point whose arguments and result line up
 * exactly. Every delegate takes the JNI environment pointer first and a second handle named klass
 * next. After those come the Java method's own arguments, and the Java result comes back as a CLR
 * value. Java object references cross only as IntPtr handles, so code reached through these
 * delegates must turn handles into managed peers itself. None of the delegates keeps state or
 * refers to another.
 */
using System;
using System.Runtime.CompilerServices;

using Java.Interop;

using Android.Runtime;

// This file produced from `GeneratePInvokeWrappers` task, do not modify manually!

internal delegate float _JniMarshal_PPI_F (IntPtr jnienv, IntPtr klass, int p0);
internal delegate int _JniMarshal_PPI_I (IntPtr jnienv, IntPtr klass, int p0);
internal delegate long _JniMarshal_PPI_J (IntPtr jnienv, IntPtr klass, int p0);
internal delegate IntPtr _JniMarshal_PPI_L (IntPtr jnienv, IntPtr klass, int p0);
internal delegate void _JniMarshal_PPI_V (IntPtr jnienv, IntPtr klass, int p0);
internal delegate bool _JniMarshal_PPI_Z (IntPtr jnienv, IntPtr klass, int p0);
internal delegate int _JniMarshal_PPJI_I (IntPtr jnienv, IntPtr klass, long p0, int p1);
internal delegate IntPtr _JniMarshal_PPJI_L (IntPtr jnienv, IntPtr klass, long p0, int p1);
internal delegate bool _JniMarshal_PPJI_Z (IntPtr jnienv, IntPtr klass, long p0, int p1);
internal delegate bool _JniMarshal_PPJLIIIIIIII_Z (IntPtr jnienv, IntPtr klass, long p0, IntPtr p1, int p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9);
internal delegate bool _JniMarshal_PPJLI_Z (IntPtr jnienv, IntPtr klass, long p0, IntPtr p1, int p2);
internal delegate int _JniMarshal_PPJ_I (IntPtr jnienv, IntPtr klass, long p0);
internal delegate void _JniMarshal_PPJ_V (IntPtr jnienv, IntPtr klass, long p0);
/// <summary>
/// F maps to float, so PPLFFFF_V carries one object handle and four floats and returns nothing. A
/// different order or mix of letters describes a different Java method, which is why PPLFFII_V,
/// PPLFFIL_V and PPLFFL_V are separate types.
/// </summary>
internal delegate void _JniMarshal_PPLFFFF_V (IntPtr jnienv, IntPtr klass, IntPtr p0, float p1, float p2, float p3, float p4);
internal delegate void _JniMarshal_PPLFFII_V (IntPtr jnienv, IntPtr klass, IntPtr p0, float p1, float p2, int p3, int p4);
internal delegate void _JniMarshal_PPLFFIL_V (IntPtr jnienv, IntPtr klass, IntPtr p0, float p1, float p2, int p3, IntPtr p4);
internal delegate void _JniMarshal_PPLFFL_V (IntPtr jnienv, IntPtr klass, IntPtr p0, float p1, float p2, IntPtr p3);
internal delegate void _JniMarshal_PPLFF_V (IntPtr jnienv, IntPtr klass, IntPtr p0, float p1, float p2);
internal delegate bool _JniMarshal_PPLF_Z (IntPtr jnienv, IntPtr klass, IntPtr p0, float p1);
internal delegate bool _JniMarshal_PPLIF_Z (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, float p2);
internal delegate void _JniMarshal_PPLIIIIFFF_V (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, int p2, int p3, int p4, float p5, float p6, float p7);
internal delegate void _JniMarshal_PPLIIII_V (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, int p2, int p3, int p4);
internal delegate void _JniMarshal_PPLIII_V (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, int p2, int p3);
internal delegate void _JniMarshal_PPLIIL_V (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, int p2, IntPtr p3);
internal delegate IntPtr _JniMarshal_PPLII_L (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, int p2);
internal delegate void _JniMarshal_PPLII_V (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, int p2);
internal delegate bool _JniMarshal_PPLII_Z (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, int p2);
internal delegate bool _JniMarshal_PPLILLL_Z (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, IntPtr p2, IntPtr p3, IntPtr p4);
internal delegate void _JniMarshal_PPLILZZZ_V (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, IntPtr p2, bool p3, bool p4, bool p5);
internal delegate void _JniMarshal_PPLILZZ_V (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, IntPtr p2, bool p3, bool p4);
internal delegate void _JniMarshal_PPLIZ_V (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1, bool p2);
internal delegate IntPtr _JniMarshal_PPLI_L (IntPtr jnienv, IntPtr klass, IntPtr p0, int p1);
internal delegate void _JniMarshal_PPLLF_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, float p2);
internal delegate void _JniMarshal_PPLLIIII_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, int p2, int p3, int p4, int p5);
internal delegate void _JniMarshal_PPLLIII_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, int p2, int p3, int p4);
internal delegate void _JniMarshal_PPLLII_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, int p2, int p3);
internal delegate void _JniMarshal_PPLLIJ_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, int p2, long p3);
internal delegate IntPtr _JniMarshal_PPLLIL_L (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, int p2, IntPtr p3);
internal delegate void _JniMarshal_PPLLI_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, int p2);
internal delegate bool _JniMarshal_PPLLI_Z (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, int p2);
internal delegate IntPtr _JniMarshal_PPLLLIIL_L (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, IntPtr p2, int p3, int p4, IntPtr p5);
internal delegate bool _JniMarshal_PPLLLIIL_Z (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, IntPtr p2, int p3, int p4, IntPtr p5);
internal delegate void _JniMarshal_PPLLLII_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, IntPtr p2, int p3, int p4);
internal delegate void _JniMarshal_PPLLLI_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, IntPtr p2, int p3);
internal delegate int _JniMarshal_PPLLLLLLLL_I (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3, IntPtr p4, IntPtr p5, IntPtr p6, IntPtr p7);
internal delegate void _JniMarshal_PPLLLL_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, IntPtr p2, IntPtr p3);
internal delegate void _JniMarshal_PPLLLZZILLI_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, IntPtr p2, bool p3, bool p4, int p5, IntPtr p6, IntPtr p7, int p8);
internal delegate int _JniMarshal_PPLLL_I (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, IntPtr p2);
internal delegate void _JniMarshal_PPLLL_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, IntPtr p2);
internal delegate bool _JniMarshal_PPLLL_Z (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, IntPtr p2);
internal delegate void _JniMarshal_PPLLZZ_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, bool p2, bool p3);
internal delegate void _JniMarshal_PPLLZ_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1, bool p2);
internal delegate int _JniMarshal_PPLL_I (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1);
internal delegate IntPtr _JniMarshal_PPLL_L (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1);
internal delegate void _JniMarshal_PPLL_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1);
internal delegate bool _JniMarshal_PPLL_Z (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1);
internal delegate IntPtr _JniMarshal_PPLZZZ_L (IntPtr jnienv, IntPtr klass, IntPtr p0, bool p1, bool p2, bool p3);
internal delegate void _JniMarshal_PPLZZZ_V (IntPtr jnienv, IntPtr klass, IntPtr p0, bool p1, bool p2, bool p3);
internal delegate IntPtr _JniMarshal_PPLZZ_L (IntPtr jnienv, IntPtr klass, IntPtr p0, bool p1, bool p2);
internal delegate void _JniMarshal_PPLZZ_V (IntPtr jnienv, IntPtr klass, IntPtr p0, bool p1, bool p2);
internal delegate IntPtr _JniMarshal_PPLZ_L (IntPtr jnienv, IntPtr klass, IntPtr p0, bool p1);
internal delegate void _JniMarshal_PPLZ_V (IntPtr jnienv, IntPtr klass, IntPtr p0, bool p1);
internal delegate bool _JniMarshal_PPLZ_Z (IntPtr jnienv, IntPtr klass, IntPtr p0, bool p1);
internal delegate int _JniMarshal_PPL_I (IntPtr jnienv, IntPtr klass, IntPtr p0);
/// <summary>
/// J after the underscore makes the return a 64-bit long, matching a Java long result.
/// </summary>
internal delegate long _JniMarshal_PPL_J (IntPtr jnienv, IntPtr klass, IntPtr p0);
internal delegate IntPtr _JniMarshal_PPL_L (IntPtr jnienv, IntPtr klass, IntPtr p0);
internal delegate void _JniMarshal_PPL_V (IntPtr jnienv, IntPtr klass, IntPtr p0);
internal delegate bool _JniMarshal_PPL_Z (IntPtr jnienv, IntPtr klass, IntPtr p0);
internal delegate void _JniMarshal_PPZZ_V (IntPtr jnienv, IntPtr klass, bool p0, bool p1);
internal delegate void _JniMarshal_PPZ_V (IntPtr jnienv, IntPtr klass, bool p0);
/// <summary>
/// The delegates from here down take no Java arguments beyond jnienv and klass and differ only in
/// their return code: F, I, J, L, V or Z.
/// </summary>
internal delegate float _JniMarshal_PP_F (IntPtr jnienv, IntPtr klass);
internal delegate int _JniMarshal_PP_I (IntPtr jnienv, IntPtr klass);
internal delegate long _JniMarshal_PP_J (IntPtr jnienv, IntPtr klass);
internal delegate IntPtr _JniMarshal_PP_L (IntPtr jnienv, IntPtr klass);
internal delegate void _JniMarshal_PP_V (IntPtr jnienv, IntPtr klass);
internal delegate bool _JniMarshal_PP_Z (IntPtr jnienv, IntPtr klass);
