using System;

/// <summary>
/// The global functions of the native renderer modules (C runtime and Win32 calls, as the C++/CLI code names
/// them). The Direct3D renderer is not part of this build, so there is no window, device context or loaded
/// Direct3D library behind them: the handles are null, freeing does nothing, and the screen is taken to have
/// the standard 96 dots per inch. MulDiv computes what its name says.
/// </summary>
internal static unsafe partial class Module1
{
    /// <summary>LOGPIXELSY, the only device capability the renderer asks for.</summary>
    private const int StandardDotsPerInch = 96;

    /// <summary>Native operator delete; nothing here was allocated natively.</summary>
    public static void delete(void* pointer, ulong size)
    {
    }

    public static HDC__* GetDC(HWND__* window)
    {
        return null;
    }

    public static int GetDeviceCaps(HDC__* deviceContext, int index)
    {
        return StandardDotsPerInch;
    }

    public static int ReleaseDC(HWND__* window, HDC__* deviceContext)
    {
        return 1;
    }

    /// <summary>number * numerator / denominator, rounded to the nearest integer; -1 when denominator is 0.</summary>
    public static int MulDiv(int number, int numerator, int denominator)
    {
        if (denominator == 0)
        {
            return -1;
        }

        return (int)Math.Round((long)number * numerator / (double)denominator, MidpointRounding.AwayFromZero);
    }

    public static int FreeLibrary(HINSTANCE__* module)
    {
        return 1;
    }

    public static void __ExceptionPtrCopy(std.exception_ptr* target, std.exception_ptr* source)
    {
        *target = *source;
    }

    public static void __ExceptionPtrDestroy(std.exception_ptr* pointer)
    {
    }
}
