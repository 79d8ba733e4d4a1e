/*
 * Declares the COM interop surface of an out-of-process controller server: an IDispatch event
 * interface that reports received CAN messages, the managed event and delegate that wrap it, and
 * enums of bit masks and codes for the motion controllers the server drives. A client adds a
 * handler of the delegate type to the CANRxEvent event. The ComEventInterface attribute then
 * routes the handler through the event provider, so the server's call to dispatch ID 1 reaches it.
 * The mask enums are meant to be ORed into, or tested against, 32-bit words, while the remaining
 * enums are plain code values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SCSERVEREXELib
{
    /// <summary>
    /// Source interface that is dispatch-only. The server reaches it through IDispatch::Invoke, so
    /// the DispId on each method, not its order in this interface, decides which method is called.
    /// </summary>
    [ComImport]
    [Guid("4E32303E-CACB-11D4-878E-0080AD7F1635")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _ISCServerExeInterfaceEvents
    {
        /// <summary>
        /// Dispatch ID 1 is the only event ID declared here. PreserveSig with InternalCall means no
        /// managed body is supplied. The string arrives as a BSTR, and the six arguments must keep
        /// this order to match the delegate.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void CANRxEvent(
            [In] int iDevID,
            [In] int iRxAddress,
            [In, MarshalAs(UnmanagedType.BStr)] string data,
            [In] int lNumber1,
            [In] int lNumber2,
            [In] int lSize);
    }

    /// <summary>
    /// The coclass interface: the server's default interface together with its events. Creating
    /// it with new creates SCServerExeInterfaceClass.
    /// </summary>
    [ComImport]
    [Guid("4E32303C-CACB-11D4-878E-0080AD7F1635")]
    [CoClass(typeof(SCServerExeInterfaceClass))]
    public interface SCServerExeInterface : ISCServerExeInterface, _ISCServerExeInterfaceEvents_Event
    {
    }

    /// <summary>
    /// The managed events of _ISCServerExeInterfaceEvents. The event provider advises a sink on
    /// the server's connection point for each handler added.
    /// </summary>
    [ComEventInterface(typeof(_ISCServerExeInterfaceEvents), typeof(_ISCServerExeInterfaceEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _ISCServerExeInterfaceEvents_Event
    {
        /// <summary>
        /// Each handler added here is invoked with the six CANRxEvent arguments, in the order the
        /// server sends them.
        /// </summary>
        event _ISCServerExeInterfaceEvents_CANRxEventEventHandler CANRxEvent;
    }

    /// <summary>
    /// Its parameter types, order and BSTR marshaling must mirror the CANRxEvent method, because
    /// the event sink forwards the server's arguments to this delegate unchanged. ComVisible(false)
    /// keeps it out of any exported type library.
    /// </summary>
    [ComVisible(false)]
    public delegate void _ISCServerExeInterfaceEvents_CANRxEventEventHandler(
        int iDevID,
        int iRxAddress,
        [MarshalAs(UnmanagedType.BStr)] string data,
        int lNumber1,
        int lNumber2,
        int lSize);

    /// <summary>
    /// Holds two 2-bit fields: bits 0–1 choose the Dout5 source and bits 2–3 choose the Dout6
    /// source, with 0 in a field meaning normal output. Combine them with OR; for example, Dout5
    /// FromCompareY (2) | Dout6 FromCompareX (4) = 6. To read a field back, mask with 3 or with 12.
    /// </summary>
    public enum enumCrsAT2MIOModes0Masks
    {
        enumCrsAT2M_XOM_Dout5Src_NormalOutput = 0,
        enumCrsAT2M_XOM_Dout5Src_FromCompareX = 1,
        enumCrsAT2M_XOM_Dout5Src_FromCompareY = 2,
        /// <summary>
        /// Shares the value 0 with the Dout5 NormalOutput member, so a zero word cannot say which
        /// field was meant, and the name Enum.ToString picks for 0 is not fixed.
        /// </summary>
        enumCrsAT2M_XOM_Dout6Src_NormalOutput = 0,
        enumCrsAT2M_XOM_Dout6Src_FromCompareX = 4,
        enumCrsAT2M_XOM_Dout6Src_FromCompareY = 8
    }

    /// <summary>
    /// The X event selection sits in bits 0–4 and the Y event selection repeats the same layout
    /// shifted left by 8 bits. For example, YEventSrcDin3 is 2 &lt;&lt; 8 = 512, and Y polarity is
    /// 16 &lt;&lt; 8 = 4096.
    /// </summary>
    public enum enumCrsAT2MIOModes1Masks
    {
        enumCrsAT2M_YOM_XEventSrcDin1 = 0,
        enumCrsAT2M_YOM_XEventSrcDin2 = 1,
        enumCrsAT2M_YOM_XEventSrcDin3 = 2,
        enumCrsAT2M_YOM_XEventSrcDin4 = 3,
        enumCrsAT2M_YOM_XEventSrcDin5 = 4,
        enumCrsAT2M_YOM_XEventSrcDin6 = 5,
        enumCrsAT2M_YOM_XEventSrcDin7 = 6,
        enumCrsAT2M_YOM_XEventSrcDin8 = 7,
        enumCrsAT2M_YOM_XEventSrcDinFast9 = 8,
        enumCrsAT2M_YOM_XEventSrcDinFast10 = 9,
        /// <summary>
        /// The index codes are 10 for IndexX and 11 for IndexY in the X field, while in the Y field
        /// IndexY is 10 &lt;&lt; 8 = 2560 and IndexX is 11 &lt;&lt; 8 = 2816.
        /// </summary>
        enumCrsAT2M_YOM_XEventSrcIndexX = 10,
        enumCrsAT2M_YOM_XEventSrcIndexY = 11,
        /// <summary>
        /// Bit 4 lies above the largest source code (11), so a source and polarity combine without
        /// overlap: XEventSrcDin5 (4) | XInvertedPolarity (16) = 20.
        /// </summary>
        enumCrsAT2M_YOM_XInvertedPolarity = 16,
        enumCrsAT2M_YOM_YEventSrcDin1 = 0,
        enumCrsAT2M_YOM_YEventSrcDin2 = 256,
        enumCrsAT2M_YOM_YEventSrcDin3 = 512,
        enumCrsAT2M_YOM_YEventSrcDin4 = 768,
        enumCrsAT2M_YOM_YEventSrcDin5 = 1024,
        enumCrsAT2M_YOM_YEventSrcDin6 = 1280,
        enumCrsAT2M_YOM_YEventSrcDin7 = 1536,
        enumCrsAT2M_YOM_YEventSrcDin8 = 1792,
        enumCrsAT2M_YOM_YEventSrcDinFast9 = 2048,
        enumCrsAT2M_YOM_YEventSrcDinFast10 = 2304,
        enumCrsAT2M_YOM_YEventSrcIndexY = 2560,
        enumCrsAT2M_YOM_YEventSrcIndexX = 2816,
        enumCrsAT2M_YOM_YInvertedPolarity = 4096
    }

    /// <summary>
    /// Gives one bit per signal. Inputs 1–10 are bits 0–9, the X and Y limit switches are bits
    /// 16–19, the faults are bits 24–25 and abort is bit 28. Test a read word with (word &amp;
    /// (int)mask) != 0.
    /// </summary>
    public enum enumCrsAT2MInputMasks
    {
        enumCrsAT2MInput_In1 = 1,
        enumCrsAT2MInput_In2 = 2,
        enumCrsAT2MInput_In3 = 4,
        enumCrsAT2MInput_In4 = 8,
        enumCrsAT2MInput_In5 = 16,
        enumCrsAT2MInput_In6 = 32,
        enumCrsAT2MInput_In7 = 64,
        enumCrsAT2MInput_In8 = 128,
        enumCrsAT2MInput_In9 = 256,
        enumCrsAT2MInput_In10 = 512,
        /// <summary>
        /// Bits 10–15 are skipped, and the limit bits pair up per axis, RLS then FLS: X at 16/17
        /// and Y at 18/19.
        /// </summary>
        enumCrsAT2MInput_X_RLS = 65536,
        enumCrsAT2MInput_X_FLS = 131072,
        enumCrsAT2MInput_X_Fault = 16777216,
        enumCrsAT2MInput_Y_RLS = 262144,
        enumCrsAT2MInput_Y_FLS = 524288,
        enumCrsAT2MInput_Y_Fault = 33554432,
        enumCrsAT2MInput_Abort = 268435456,
    }

    /// <summary>
    /// Outputs 1–8 map to bits 0–7, so a whole output byte is any OR of these members, from 0 to
    /// 255.
    /// </summary>
    public enum enumCrsAT2MOutputMasks
    {
        enumCrsAT2MOutput_Out1 = 1,
        enumCrsAT2MOutput_Out2 = 2,
        enumCrsAT2MOutput_Out3 = 4,
        enumCrsAT2MOutput_Out4 = 8,
        enumCrsAT2MOutput_Out5 = 16,
        enumCrsAT2MOutput_Out6 = 32,
        enumCrsAT2MOutput_Out7 = 64,
        enumCrsAT2MOutput_Out8 = 128,
    }

    /// <summary>
    /// Each of Dout1 to Dout8 owns a 3-bit field starting at bit 3 × (n − 1). Within a field, 0
    /// selects normal output and 4, 5, 6 and 7 select compare X, Y, Z and W. For example, Dout3
    /// FromCompareZ is 6 &lt;&lt; 6 = 384, and Dout8 FromCompareW is 7 &lt;&lt; 21 = 14680064.
    /// </summary>
    public enum enumCrsAT4MIOModes0Masks
    {
        enumCrsAT4M_XOM_Dout1Src_OP = 0,
        enumCrsAT4M_XOM_Dout1Src_FromCompareX = 4,
        enumCrsAT4M_XOM_Dout1Src_FromCompareY = 5,
        enumCrsAT4M_XOM_Dout1Src_FromCompareZ = 6,
        enumCrsAT4M_XOM_Dout1Src_FromCompareW = 7,
        enumCrsAT4M_XOM_Dout2Src_OP = 0,
        enumCrsAT4M_XOM_Dout2Src_FromCompareX = 32,
        enumCrsAT4M_XOM_Dout2Src_FromCompareY = 40,
        enumCrsAT4M_XOM_Dout2Src_FromCompareZ = 48,
        enumCrsAT4M_XOM_Dout2Src_FromCompareW = 56,
        enumCrsAT4M_XOM_Dout3Src_OP = 0,
        enumCrsAT4M_XOM_Dout3Src_FromCompareX = 256,
        enumCrsAT4M_XOM_Dout3Src_FromCompareY = 320,
        enumCrsAT4M_XOM_Dout3Src_FromCompareZ = 384,
        enumCrsAT4M_XOM_Dout3Src_FromCompareW = 448,
        enumCrsAT4M_XOM_Dout4Src_OP = 0,
        enumCrsAT4M_XOM_Dout4Src_FromCompareX = 2048,
        enumCrsAT4M_XOM_Dout4Src_FromCompareY = 2560,
        enumCrsAT4M_XOM_Dout4Src_FromCompareZ = 3072,
        enumCrsAT4M_XOM_Dout4Src_FromCompareW = 3584,
        enumCrsAT4M_XOM_Dout5Src_OP = 0,
        enumCrsAT4M_XOM_Dout5Src_FromCompareX = 16384,
        enumCrsAT4M_XOM_Dout5Src_FromCompareY = 20480,
        enumCrsAT4M_XOM_Dout5Src_FromCompareZ = 24576,
        enumCrsAT4M_XOM_Dout5Src_FromCompareW = 28672,
        enumCrsAT4M_XOM_Dout6Src_OP = 0,
        enumCrsAT4M_XOM_Dout6Src_FromCompareX = 131072,
        enumCrsAT4M_XOM_Dout6Src_FromCompareY = 163840,
        enumCrsAT4M_XOM_Dout6Src_FromCompareZ = 196608,
        enumCrsAT4M_XOM_Dout6Src_FromCompareW = 229376,
        enumCrsAT4M_XOM_Dout7Src_OP = 0,
        enumCrsAT4M_XOM_Dout7Src_FromCompareX = 1048576,
        enumCrsAT4M_XOM_Dout7Src_FromCompareY = 1310720,
        enumCrsAT4M_XOM_Dout7Src_FromCompareZ = 1572864,
        enumCrsAT4M_XOM_Dout7Src_FromCompareW = 1835008,
        /// <summary>
        /// Dout8's field occupies bits 21–23, the highest of the eight, which leaves bits 24 and up
        /// free for the fast-output flags.
        /// </summary>
        enumCrsAT4M_XOM_Dout8Src_OP = 0,
        enumCrsAT4M_XOM_Dout8Src_FromCompareX = 8388608,
        enumCrsAT4M_XOM_Dout8Src_FromCompareY = 10485760,
        enumCrsAT4M_XOM_Dout8Src_FromCompareZ = 12582912,
        enumCrsAT4M_XOM_Dout8Src_FromCompareW = 14680064,
        /// <summary>
        /// The fast-output flags are single bits 24–27, and only Dout1 to Dout4 have one. They sit
        /// above every source field, so they can be ORed onto any field combination.
        /// </summary>
        enumCrsAT4M_XOM_Dout1_FastOutput = 16777216,
        enumCrsAT4M_XOM_Dout2_FastOutput = 33554432,
        enumCrsAT4M_XOM_Dout3_FastOutput = 67108864,
        enumCrsAT4M_XOM_Dout4_FastOutput = 134217728,
    }

    /// <summary>
    /// Holds one byte per axis: X in bits 0–7, Y in 8–15, Z in 16–23 and W in 24–31. In each byte,
    /// the low five bits hold the event source code (inputs 1–16 as 0–15, plus the limit codes), 32
    /// flags the index and 64 inverts polarity. For example, ZEventSrcDin4 is 3 &lt;&lt; 16 =
    /// 196608.
    /// </summary>
    public enum enumCrsAT4MIOModes1Masks
    {
        enumCrsAT4M_YOM_XEventSrcDin1 = 0,
        enumCrsAT4M_YOM_XEventSrcDin2 = 1,
        enumCrsAT4M_YOM_XEventSrcDin3 = 2,
        enumCrsAT4M_YOM_XEventSrcDin4 = 3,
        enumCrsAT4M_YOM_XEventSrcDin5 = 4,
        enumCrsAT4M_YOM_XEventSrcDin6 = 5,
        enumCrsAT4M_YOM_XEventSrcDin7 = 6,
        enumCrsAT4M_YOM_XEventSrcDin8 = 7,
        enumCrsAT4M_YOM_XEventSrcDin9 = 8,
        enumCrsAT4M_YOM_XEventSrcDin10 = 9,
        enumCrsAT4M_YOM_XEventSrcDin11 = 10,
        enumCrsAT4M_YOM_XEventSrcDin12 = 11,
        enumCrsAT4M_YOM_XEventSrcDin13 = 12,
        enumCrsAT4M_YOM_XEventSrcDin14 = 13,
        enumCrsAT4M_YOM_XEventSrcDin15 = 14,
        enumCrsAT4M_YOM_XEventSrcDin16 = 15,
        /// <summary>
        /// The limit source codes differ by axis once shifted back to the byte. RLS/FLS are 17/18
        /// for X, 19/20 for Y (4864 &gt;&gt; 8, 5120 &gt;&gt; 8), 21/22 for Z and 23/24 for W.
        /// </summary>
        enumCrsAT4M_YOM_XEventSrcRLS = 17,
        enumCrsAT4M_YOM_XEventSrcFLS = 18,
        enumCrsAT4M_YOM_XEventSrcIndex = 32,
        /// <summary>
        /// 64 is bit 6, above the largest source code (24) and the index flag (32), so all three
        /// parts of one axis byte can be ORed without colliding.
        /// </summary>
        enumCrsAT4M_YOM_XInvertedPolarity = 64,
        enumCrsAT4M_YOM_YEventSrcDin1 = 0,
        enumCrsAT4M_YOM_YEventSrcDin2 = 256,
        enumCrsAT4M_YOM_YEventSrcDin3 = 512,
        enumCrsAT4M_YOM_YEventSrcDin4 = 768,
        enumCrsAT4M_YOM_YEventSrcDin5 = 1024,
        enumCrsAT4M_YOM_YEventSrcDin6 = 1280,
        enumCrsAT4M_YOM_YEventSrcDin7 = 1536,
        enumCrsAT4M_YOM_YEventSrcDin8 = 1792,
        enumCrsAT4M_YOM_YEventSrcDin9 = 2048,
        enumCrsAT4M_YOM_YEventSrcDin10 = 2304,
        enumCrsAT4M_YOM_YEventSrcDin11 = 2560,
        enumCrsAT4M_YOM_YEventSrcDin12 = 2816,
        enumCrsAT4M_YOM_YEventSrcDin13 = 3072,
        enumCrsAT4M_YOM_YEventSrcDin14 = 3328,
        enumCrsAT4M_YOM_YEventSrcDin15 = 3584,
        enumCrsAT4M_YOM_YEventSrcDin16 = 3840,
        enumCrsAT4M_YOM_YEventSrcRLS = 4864,
        enumCrsAT4M_YOM_YEventSrcFLS = 5120,
        enumCrsAT4M_YOM_YEventSrcIndex = 8192,
        enumCrsAT4M_YOM_YInvertedPolarity = 16384,
        enumCrsAT4M_YOM_ZEventSrcDin1 = 0,
        enumCrsAT4M_YOM_ZEventSrcDin2 = 65536,
        enumCrsAT4M_YOM_ZEventSrcDin3 = 131072,
        enumCrsAT4M_YOM_ZEventSrcDin4 = 196608,
        enumCrsAT4M_YOM_ZEventSrcDin5 = 262144,
        enumCrsAT4M_YOM_ZEventSrcDin6 = 327680,
        enumCrsAT4M_YOM_ZEventSrcDin7 = 393216,
        enumCrsAT4M_YOM_ZEventSrcDin8 = 458752,
        enumCrsAT4M_YOM_ZEventSrcDin9 = 524288,
        enumCrsAT4M_YOM_ZEventSrcDin10 = 589824,
        enumCrsAT4M_YOM_ZEventSrcDin11 = 655360,
        enumCrsAT4M_YOM_ZEventSrcDin12 = 720896,
        enumCrsAT4M_YOM_ZEventSrcDin13 = 786432,
        enumCrsAT4M_YOM_ZEventSrcDin14 = 851968,
        enumCrsAT4M_YOM_ZEventSrcDin15 = 917504,
        enumCrsAT4M_YOM_ZEventSrcDin16 = 983040,
        enumCrsAT4M_YOM_ZEventSrcRLS = 1376256,
        enumCrsAT4M_YOM_ZEventSrcFLS = 1441792,
        enumCrsAT4M_YOM_ZEventSrcIndex = 2097152,
        enumCrsAT4M_YOM_ZInvertedPolarity = 4194304,
        enumCrsAT4M_YOM_WEventSrcDin1 = 0,
        enumCrsAT4M_YOM_WEventSrcDin2 = 16777216,
        enumCrsAT4M_YOM_WEventSrcDin3 = 33554432,
        enumCrsAT4M_YOM_WEventSrcDin4 = 50331648,
        enumCrsAT4M_YOM_WEventSrcDin5 = 67108864,
        enumCrsAT4M_YOM_WEventSrcDin6 = 83886080,
        enumCrsAT4M_YOM_WEventSrcDin7 = 100663296,
        enumCrsAT4M_YOM_WEventSrcDin8 = 117440512,
        enumCrsAT4M_YOM_WEventSrcDin9 = 134217728,
        enumCrsAT4M_YOM_WEventSrcDin10 = 150994944,
        enumCrsAT4M_YOM_WEventSrcDin11 = 167772160,
        enumCrsAT4M_YOM_WEventSrcDin12 = 184549376,
        enumCrsAT4M_YOM_WEventSrcDin13 = 201326592,
        enumCrsAT4M_YOM_WEventSrcDin14 = 218103808,
        enumCrsAT4M_YOM_WEventSrcDin15 = 234881024,
        enumCrsAT4M_YOM_WEventSrcDin16 = 251658240,
        enumCrsAT4M_YOM_WEventSrcRLS = 385875968,
        enumCrsAT4M_YOM_WEventSrcFLS = 402653184,
        enumCrsAT4M_YOM_WEventSrcIndex = 536870912,
        /// <summary>
        /// Its value is 64 &lt;&lt; 24 = bit 30. The largest possible W byte, 120 &lt;&lt; 24,
        /// still fits below the sign bit of a 32-bit int.
        /// </summary>
        enumCrsAT4M_YOM_WInvertedPolarity = 1073741824,
    }

    /// <summary>
    /// Uses the AT2M input layout, widened: inputs 1–16 fill bits 0–15 and RLS/FLS pairs take bits
    /// 16–23 for X, Y, Z, W in turn. Faults for X to W are bits 24–27 and abort is bit 28. The
    /// members shared with the AT2M enum therefore have identical values.
    /// </summary>
    public enum enumCrsAT4MInputMasks
    {
        enumCrsAT4MInput_In1 = 1,
        enumCrsAT4MInput_In2 = 2,
        enumCrsAT4MInput_In3 = 4,
        enumCrsAT4MInput_In4 = 8,
        enumCrsAT4MInput_In5 = 16,
        enumCrsAT4MInput_In6 = 32,
        enumCrsAT4MInput_In7 = 64,
        enumCrsAT4MInput_In8 = 128,
        enumCrsAT4MInput_In9 = 256,
        enumCrsAT4MInput_In10 = 512,
        enumCrsAT4MInput_In11 = 1024,
        enumCrsAT4MInput_In12 = 2048,
        enumCrsAT4MInput_In13 = 4096,
        enumCrsAT4MInput_In14 = 8192,
        enumCrsAT4MInput_In15 = 16384,
        enumCrsAT4MInput_In16 = 32768,
        enumCrsAT4MInput_X_RLS = 65536,
        enumCrsAT4MInput_X_FLS = 131072,
        enumCrsAT4MInput_X_Fault = 16777216,
        enumCrsAT4MInput_Y_RLS = 262144,
        enumCrsAT4MInput_Y_FLS = 524288,
        enumCrsAT4MInput_Y_Fault = 33554432,
        /// <summary>
        /// Z and W continue the RLS/FLS pairing after Y: Z at bits 20/21 and W at bits 22/23.
        /// </summary>
        enumCrsAT4MInput_Z_RLS = 1048576,
        enumCrsAT4MInput_Z_FLS = 2097152,
        enumCrsAT4MInput_Z_Fault = 67108864,
        enumCrsAT4MInput_W_RLS = 4194304,
        enumCrsAT4MInput_W_FLS = 8388608,
        enumCrsAT4MInput_W_Fault = 134217728,
        enumCrsAT4MInput_Abort = 268435456,
    }

    /// <summary>
    /// Matches the AT2M output enum bit for bit: outputs 1–8 are bits 0–7.
    /// </summary>
    public enum enumCrsAT4MOutputMasks
    {
        enumCrsAT4MOutput_Out1 = 1,
        enumCrsAT4MOutput_Out2 = 2,
        enumCrsAT4MOutput_Out3 = 4,
        enumCrsAT4MOutput_Out4 = 8,
        enumCrsAT4MOutput_Out5 = 16,
        enumCrsAT4MOutput_Out6 = 32,
        enumCrsAT4MOutput_Out7 = 64,
        enumCrsAT4MOutput_Out8 = 128,
    }

    /// <summary>
    /// Codes for which variable to record. 0 records nothing, and each axis gets a block of 20
    /// codes in the order X, Y, Z, W, E, F, G, H, U, V. A code equals 20 × axisIndex + offset,
    /// where offset 1 is Pos through 15 for ActualDACCom; for example, ZVel = 20 × 2 + 2 = 42.
    /// </summary>
    public enum enumCrsATDataRecordingRV
    {
        enumCrsAT_RV_None = 0,
        enumCrsAT_RV_XPos = 1,
        enumCrsAT_RV_XVel = 2,
        enumCrsAT_RV_XPosErr = 3,
        enumCrsAT_RV_XDesPos = 4,
        enumCrsAT_RV_XDrvCom = 5,
        enumCrsAT_RV_XStatReg = 6,
        enumCrsAT_RV_XMotionStat = 7,
        enumCrsAT_RV_XAnlgInp = 8,
        enumCrsAT_RV_XMotorFault = 9,
        enumCrsAT_RV_XPosAux = 10,
        enumCrsAT_RV_XCurrent = 11,
        /// <summary>
        /// Reserved entries keep every axis block exactly 20 codes long, so the same offset means
        /// the same quantity on each axis.
        /// </summary>
        enumCrsAT_RV_XReserved_2 = 12,
        enumCrsAT_RV_XVelAux = 13,
        enumCrsAT_RV_XReserved_4 = 14,
        enumCrsAT_RV_XActualDACCom = 15,
        enumCrsAT_RV_XReserved_6 = 16,
        enumCrsAT_RV_XReserved_7 = 17,
        enumCrsAT_RV_XReserved_8 = 18,
        enumCrsAT_RV_XReserved_9 = 19,
        enumCrsAT_RV_XReserved_10 = 20,
        enumCrsAT_RV_YPos = 21,
        enumCrsAT_RV_YVel = 22,
        enumCrsAT_RV_YPosErr = 23,
        enumCrsAT_RV_YDesPos = 24,
        enumCrsAT_RV_YDrvCom = 25,
        enumCrsAT_RV_YStatReg = 26,
        enumCrsAT_RV_YMotionStat = 27,
        enumCrsAT_RV_YAnlgInp = 28,
        enumCrsAT_RV_YMotorFault = 29,
        enumCrsAT_RV_YPosAux = 30,
        enumCrsAT_RV_YCurrent = 31,
        enumCrsAT_RV_YReserved_2 = 32,
        enumCrsAT_RV_YVelAux = 33,
        enumCrsAT_RV_YReserved_4 = 34,
        enumCrsAT_RV_YActualDACCom = 35,
        enumCrsAT_RV_YReserved_6 = 36,
        enumCrsAT_RV_YReserved_7 = 37,
        enumCrsAT_RV_YReserved_8 = 38,
        enumCrsAT_RV_YReserved_9 = 39,
        enumCrsAT_RV_YReserved_10 = 40,
        enumCrsAT_RV_ZPos = 41,
        enumCrsAT_RV_ZVel = 42,
        enumCrsAT_RV_ZPosErr = 43,
        enumCrsAT_RV_ZDesPos = 44,
        enumCrsAT_RV_ZDrvCom = 45,
        enumCrsAT_RV_ZStatReg = 46,
        enumCrsAT_RV_ZMotionStat = 47,
        enumCrsAT_RV_ZAnlgInp = 48,
        enumCrsAT_RV_ZMotorFault = 49,
        enumCrsAT_RV_ZPosAux = 50,
        enumCrsAT_RV_ZCurrent = 51,
        enumCrsAT_RV_ZReserved_2 = 52,
        enumCrsAT_RV_ZVelAux = 53,
        enumCrsAT_RV_ZReserved_4 = 54,
        enumCrsAT_RV_ZActualDACCom = 55,
        enumCrsAT_RV_ZReserved_6 = 56,
        enumCrsAT_RV_ZReserved_7 = 57,
        enumCrsAT_RV_ZReserved_8 = 58,
        enumCrsAT_RV_ZReserved_9 = 59,
        enumCrsAT_RV_ZReserved_10 = 60,
        enumCrsAT_RV_WPos = 61,
        enumCrsAT_RV_WVel = 62,
        enumCrsAT_RV_WPosErr = 63,
        enumCrsAT_RV_WDesPos = 64,
        enumCrsAT_RV_WDrvCom = 65,
        enumCrsAT_RV_WStatReg = 66,
        enumCrsAT_RV_WMotionStat = 67,
        enumCrsAT_RV_WAnlgInp = 68,
        enumCrsAT_RV_WMotorFault = 69,
        enumCrsAT_RV_WPosAux = 70,
        enumCrsAT_RV_WCurrent = 71,
        enumCrsAT_RV_WReserved_2 = 72,
        enumCrsAT_RV_WVelAux = 73,
        enumCrsAT_RV_WReserved_4 = 74,
        enumCrsAT_RV_WActualDACCom = 75,
        enumCrsAT_RV_WReserved_6 = 76,
        enumCrsAT_RV_WReserved_7 = 77,
        enumCrsAT_RV_WReserved_8 = 78,
        enumCrsAT_RV_WReserved_9 = 79,
        enumCrsAT_RV_WReserved_10 = 80,
        enumCrsAT_RV_EPos = 81,
        enumCrsAT_RV_EVel = 82,
        enumCrsAT_RV_EPosErr = 83,
        enumCrsAT_RV_EDesPos = 84,
        enumCrsAT_RV_EDrvCom = 85,
        enumCrsAT_RV_EStatReg = 86,
        enumCrsAT_RV_EMotionStat = 87,
        enumCrsAT_RV_EAnlgInp = 88,
        enumCrsAT_RV_EMotorFault = 89,
        enumCrsAT_RV_EPosAux = 90,
        enumCrsAT_RV_ECurrent = 91,
        enumCrsAT_RV_EReserved_2 = 92,
        enumCrsAT_RV_EVelAux = 93,
        enumCrsAT_RV_EReserved_4 = 94,
        enumCrsAT_RV_EActualDACCom = 95,
        enumCrsAT_RV_EReserved_6 = 96,
        enumCrsAT_RV_EReserved_7 = 97,
        enumCrsAT_RV_EReserved_8 = 98,
        enumCrsAT_RV_EReserved_9 = 99,
        enumCrsAT_RV_EReserved_10 = 100,
        enumCrsAT_RV_FPos = 101,
        enumCrsAT_RV_FVel = 102,
        enumCrsAT_RV_FPosErr = 103,
        enumCrsAT_RV_FDesPos = 104,
        enumCrsAT_RV_FDrvCom = 105,
        enumCrsAT_RV_FStatReg = 106,
        enumCrsAT_RV_FMotionStat = 107,
        enumCrsAT_RV_FAnlgInp = 108,
        enumCrsAT_RV_FMotorFault = 109,
        enumCrsAT_RV_FPosAux = 110,
        enumCrsAT_RV_FCurrent = 111,
        enumCrsAT_RV_FReserved_2 = 112,
        enumCrsAT_RV_FVelAux = 113,
        enumCrsAT_RV_FReserved_4 = 114,
        enumCrsAT_RV_FActualDACCom = 115,
        enumCrsAT_RV_FReserved_6 = 116,
        enumCrsAT_RV_FReserved_7 = 117,
        enumCrsAT_RV_FReserved_8 = 118,
        enumCrsAT_RV_FReserved_9 = 119,
        enumCrsAT_RV_FReserved_10 = 120,
        enumCrsAT_RV_GPos = 121,
        enumCrsAT_RV_GVel = 122,
        enumCrsAT_RV_GPosErr = 123,
        enumCrsAT_RV_GDesPos = 124,
        enumCrsAT_RV_GDrvCom = 125,
        enumCrsAT_RV_GStatReg = 126,
        enumCrsAT_RV_GMotionStat = 127,
        enumCrsAT_RV_GAnlgInp = 128,
        enumCrsAT_RV_GMotorFault = 129,
        enumCrsAT_RV_GPosAux = 130,
        enumCrsAT_RV_GCurrent = 131,
        enumCrsAT_RV_GReserved_2 = 132,
        enumCrsAT_RV_GVelAux = 133,
        enumCrsAT_RV_GReserved_4 = 134,
        enumCrsAT_RV_GActualDACCom = 135,
        enumCrsAT_RV_GReserved_6 = 136,
        enumCrsAT_RV_GReserved_7 = 137,
        enumCrsAT_RV_GReserved_8 = 138,
        enumCrsAT_RV_GReserved_9 = 139,
        enumCrsAT_RV_GReserved_10 = 140,
        enumCrsAT_RV_HPos = 141,
        enumCrsAT_RV_HVel = 142,
        enumCrsAT_RV_HPosErr = 143,
        enumCrsAT_RV_HDesPos = 144,
        enumCrsAT_RV_HDrvCom = 145,
        enumCrsAT_RV_HStatReg = 146,
        enumCrsAT_RV_HMotionStat = 147,
        enumCrsAT_RV_HAnlgInp = 148,
        enumCrsAT_RV_HMotorFault = 149,
        enumCrsAT_RV_HPosAux = 150,
        enumCrsAT_RV_HCurrent = 151,
        enumCrsAT_RV_HReserved_2 = 152,
        enumCrsAT_RV_HVelAux = 153,
        enumCrsAT_RV_HReserved_4 = 154,
        enumCrsAT_RV_HActualDACCom = 155,
        enumCrsAT_RV_HReserved_6 = 156,
        enumCrsAT_RV_HReserved_7 = 157,
        enumCrsAT_RV_HReserved_8 = 158,
        enumCrsAT_RV_HReserved_9 = 159,
        enumCrsAT_RV_HReserved_10 = 160,
        enumCrsAT_RV_UPos = 161,
        enumCrsAT_RV_UVel = 162,
        enumCrsAT_RV_UPosErr = 163,
        enumCrsAT_RV_UDesPos = 164,
        enumCrsAT_RV_UDrvCom = 165,
        enumCrsAT_RV_UStatReg = 166,
        enumCrsAT_RV_UMotionStat = 167,
        enumCrsAT_RV_UAnlgInp = 168,
        enumCrsAT_RV_UMotorFault = 169,
        enumCrsAT_RV_UPosAux = 170,
        enumCrsAT_RV_UCurrent = 171,
        enumCrsAT_RV_UReserved_2 = 172,
        enumCrsAT_RV_UVelAux = 173,
        enumCrsAT_RV_UReserved_4 = 174,
        enumCrsAT_RV_UActualDACCom = 175,
        enumCrsAT_RV_UReserved_6 = 176,
        enumCrsAT_RV_UReserved_7 = 177,
        enumCrsAT_RV_UReserved_8 = 178,
        enumCrsAT_RV_UReserved_9 = 179,
        enumCrsAT_RV_UReserved_10 = 180,
        enumCrsAT_RV_VPos = 181,
        enumCrsAT_RV_VVel = 182,
        enumCrsAT_RV_VPosErr = 183,
        enumCrsAT_RV_VDesPos = 184,
        enumCrsAT_RV_VDrvCom = 185,
        enumCrsAT_RV_VStatReg = 186,
        enumCrsAT_RV_VMotionStat = 187,
        enumCrsAT_RV_VAnlgInp = 188,
        enumCrsAT_RV_VMotorFault = 189,
        enumCrsAT_RV_VPosAux = 190,
        enumCrsAT_RV_VCurrent = 191,
        enumCrsAT_RV_VReserved_2 = 192,
        enumCrsAT_RV_VVelAux = 193,
        enumCrsAT_RV_VReserved_4 = 194,
        enumCrsAT_RV_VActualDACCom = 195,
        enumCrsAT_RV_VReserved_6 = 196,
        enumCrsAT_RV_VReserved_7 = 197,
        enumCrsAT_RV_VReserved_8 = 198,
        enumCrsAT_RV_VReserved_9 = 199,
        enumCrsAT_RV_VReserved_10 = 200,
        /// <summary>
        /// Codes after the last axis block (200) are not tied to an axis.
        /// </summary>
        enumCrsAT_RV_DInp = 201,
        enumCrsAT_RV_DOut = 202,
        enumCrsAT_RV_DoutAct = 203,
        enumCrsAT_RV_SineInput = 204,
        enumCrsAT_RV_SineDerivative = 205
    }

    /// <summary>
    /// The result of a background task. 0 means still running and 1 means success, while every
    /// other named value is negative. A caller polling for completion can therefore wait while the
    /// value is 0 and treat any negative value as not successful.
    /// </summary>
    public enum enumCrsBackgroundTaskResults
    {
        enumCrs_Result_InProgress = 0,
        enumCrs_Result_Success = 1,
        /// <summary>
        /// Negative like the failures but named for power-up, so a simple result &lt; 0 test also
        /// catches this state.
        /// </summary>
        enumCrs_Result_AfterPowerUp = -1,
        enumCrs_Result_Fail_MO = -2,
        enumCrs_Result_Fail_Limits = -3,
        enumCrs_Result_Fail_BadHallReading = -4,
        enumCrs_Result_Fail_BadHallOrder = -5,
        enumCrs_Result_Fail_NoMotion_Signal = -6,
        enumCrs_Result_Fail_HallOrder = -7,
        enumCrs_Result_Fail_BadEncReadingMain = -8,
        enumCrs_Result_Fail_SineLimitsFLS = -9,
        enumCrs_Result_Fail_SineLimitsRLS = -10,
        enumCrs_Result_Fail_SineLimits = -11,
        enumCrs_Result_Fail_SineNoRecoverLimits = -12,
        enumCrs_Result_Fail_SineEncAlign = -13,
        enumCrs_Result_Fail_StopByUser = -14,
        enumCrs_Result_Fail_ValidParameters = -15,
        enumCrs_Result_Fail_SineRotDirTestFail = -16,
        enumCrs_Result_Fail_SineMPValidFail = -17,
        enumCrs_Result_Fail_BadEncReadingAux = -18,
        /// <summary>
        /// The values -19 and -20 have no member. A cast int of either still converts, but
        /// Enum.ToString prints it as a number. Codes from -21 downward are grouped by parameter.
        /// </summary>
        enumCrs_Result_Fail_Param_InitPhase = -21,
        enumCrs_Result_Fail_Param_FinalOffset = -22,
        enumCrs_Result_Fail_Param_SettlingTime = -23,
        enumCrs_Result_Fail_Param_CurrentBuildTime = -24,
        enumCrs_Result_Fail_Param_PhaseTolerance = -25,
        enumCrs_Result_Fail_Param_RotationSpeed = -26,
        enumCrs_Result_Fail_Param_RecoveryMPCycles = -27,
        enumCrs_Result_Fail_Param_ExcitationCurrent = -28,
        enumCrs_Result_Fail_Param_SineJitterAngle = -29,
    }

    /// <summary>
    /// The values start at 20, so default(enumCrsCommunicationTypes), which is 0, matches no
    /// member. An unassigned field of this type is therefore not a valid communication type.
    /// </summary>
    public enum enumCrsCommunicationTypes
    {
        eCrsCommunicationType_CAN = 20,
        eCrsCommunicationType_RS232 = 21,
        eCrsCommunicationType_ETHERNET = 22,
    }

    /// <summary>
    /// Also starts away from zero, at 50, so a zero value names no controller type.
    /// </summary>
    public enum enumCrsControllerTypes
    {
        eCrsControllerType_SC_2M = 50,
        eCrsControllerType_SC_IO = 51,
        eCrsControllerType_MCD = 52,
        eCrsControllerType_SC_AT_4M = 53,
        eCrsControllerType_SC_AT_2M = 54,
        eCrsControllerType_SC_NT_4M = 55,
    }

    /// <summary>
    /// Reason a motion ended. Code 0 covers both still moving and after power-up, so 0 does not
    /// mean the axis has stopped, and codes 1–8 each name one end condition.
    /// </summary>
    public enum enumCrsEndOfMotionReason
    {
        enumCrsEM_InMotionOrAfterPowerUp = 0,
        enumCrsEM_Normal = 1,
        enumCrsEM_FLS = 2,
        enumCrsEM_RLS = 3,
        enumCrsEM_SW_HL = 4,
        enumCrsEM_SW_LL = 5,
        enumCrsEM_Fault = 6,
        /// <summary>
        /// Stop (7) and MotorOff (8) are separate codes from the limit and fault reasons 2–6, so a
        /// caller can tell them apart from limit and fault endings.
        /// </summary>
        enumCrsEM_Stop = 7,
        enumCrsEM_MotorOff = 8
    }
}
