using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
  /// <summary>This is a structure that can be used to set and store all common render modes in a combined way.</summary>
  public class RenderModes3D
  {
	/// <summary>Zero 0% blend factor</summary>
	///	<summary>One 100% blend factor</summary>
	///	<summary>SrcColor Blend factor is (Source1 Color) Added to be used with D3DTADDRESS_MIRRORONCE, D3DTADDRESS_CLAMP, and D3DTADDRESS_BORDER texture-address modes</summary>
	///	<summary>InvSrcColor Blend factor is (1 - Source1 Color)</summary>
	///	<summary>SrcAlpha Blend factor is (Source1 Alpha)</summary>
	///	<summary>InvSrcAlpha Blend factor is (1 - Source1 Alpha)</summary>
	///	<summary>DestAlpha Blend factor is (Destination Alpha)</summary>
	///	<summary>InvDestAlpha Blend factor is (1 - Destination Alpha)</summary>
	///	<summary>DestColor Blend factor is (Destination Color) Added to be used with D3DTADDRESS_MIRRORONCE, D3DTADDRESS_CLAMP, and D3DTADDRESS_BORDER texture-address modes</summary>
	///	<summary>InvDestColor Blend factor is (1 - Destination Color)</summary>
	///	<summary>SrcAlphaSat Blend factor is (f, f, f, 1); where f = min(Source1 Alpha, 1 - Destination Alpha)</summary>
	///	<summary>BothSrcAlpha Obsolete. Otherwise known as the D3DBLEND.BOTHSRCALPHA</summary>
	///	<summary>BothInvSrcAlpha Obsolete. Otherwise known as the D3DBLEND.BOTHINVSRCALPHA The source blend factor is (1 - Source1 Alpha, 1 - Source1 Alpha, 1 - Source1 Alpha, 1 - Source1 Alpha) while the destination blend factor is (Source1 Alpha, Source1 Alpha, Source1 Alpha, Source1 Alpha) The destination blend selection is overridden. This blend mode is supported only for implementations which expose a scaling constant Cz such that the reported value DestBlendCaps argument is greater then Cz in the D3DPBLENDCAPS_BOTHSRCALPHA and D3DPBLENDCAPS_BOTHINVSRCALPHA fields. Source blend factors (and the destination blend factor when blending is overridden) are scaled by the equation: f * Factor[i] where 0 &lt;= Factor[i] &lt;= 1 for each blend factor component i. When this capability is present, the driver exposes the scaling constant Cz through the D3DPBLENDCAPS_BLENDFACTOR field of the D3DPMISCCAPS argument. This scaling constant is given in unsigned integer format and the bitwise representation of the floating point scaling factor is copied. Effectively it is an IEEE floating point number. No gamma corrections, bit shifts, or integer scaling is applied to it. The RGB values of the blend factor are independently by specifying a blend factor (specified by D3DRENDERSTATE_BLENDFACTOR) that has color components distinct from the alpha component.</summary>
	///	<summary>BlendFactor Blend factor is blend-factor color with alpha = 0x00 (explained in the following paragraph)</summary>
	///	<summary>InvBlendFactor Blend factor is 1 - blend-factor color with alpha = 0x00</summary>
	///	<summary>SrcColor2 Source and destination colors are separated so they can both be scaled; source1 and source2 colors are outputs of the pixel shader pipe.</summary>
	///	<summary>InvSrcColor2 Inverse separated source and destination colors, that is 1 - source1 and source2 colors from pixel shader pipe.</summary>
	public enum BlendFunc
	{
	  Zero = 1,
	  One = 2,
	  SrcColor = 3,
	  InvSrcColor = 4,
	  SrcAlpha = 5,
	  InvSrcAlpha = 6,
	  DestAlpha = 7,
	  InvDestAlpha = 8,
	  DestColor = 9,
	  InvDestColor = 10,
	  SrcAlphaSat = 11,
	  BothSrcAlpha = 12,
	  BothInvSrcAlpha = 13,
	  BlendFactor = 14,
	  InvBlendFactor = 15,
	  SrcColor2 = 16,
	  InvSrcColor2 = 17
	}

	/// <summary>Type of comparison.</summary>
	public enum CompareFunc
	{
	  Never = 1, // Always fail the test.
	  Less = 2, // Accept the new pixel if its value is less than the value of the current pixel.
	  Equal = 3, // Accept the new pixel if its value equals the value of the current pixel.
	  LessEqual = 4, // Accept the new pixel if its value is less than or equal to the value of the current pixel.
	  Greater = 5, // Accept the new pixel if its value is greater than the value of the current pixel.
	  NotEqual = 6, // Accept the new pixel if its value does not equal the value of the current pixel.
	  GreaterEqual = 7, // Accept the new pixel if its value is greater than or equal to the value of the current pixel.
	  Always =8 // Always pass the test.
	}

	/// <summary>Type of cullmode.</summary>
	public enum Cull
	{
	  None = 1, // Do not cull back faces.
	  Cw, // Cull back faces with clockwise vertices.
	  Ccw // Cull back faces with counterclockwise vertices.
	}

	/// <summary>Default constructor. Sets all attributes to their default values.</summary>
	public RenderModes3D()
	{
	  SetDefaults();
	}

	/// <summary>If true, blending is enabled. If false (default) blending is disabled.</summary>
	public bool AlphaBlendEnable { get; set; }

	/// <summary>
	/// If false, colour output is not written.
	/// </summary>
	public bool ColorBufferEnable { get; set; }


	/// <summary>If true, the result of rendering will be written into the geometry buffer instead of final image. The
	/// values of color buffer enable and Z test are ignored if this mode is enabled. Further, no blending takes place
	/// and the Z write flag is ignored.</summary>
	public bool RenderToGeometryBuffer { get; set; }

	/// <summary>Describes the culling mode for frontfaces.</summary>
	public Cull CullMode { get; set; }

	/// <summary>Destination blend factor.</summary>
	public BlendFunc DstBlend { get; set; }

	/// <summary>Source blend factor.</summary>
	public BlendFunc SrcBlend { get; set; }

	/// <summary>If true, depth test is performed. If false, every front facing triangle is immediately rendered onto
	/// the framebuffer.</summary>
	public bool ZEnable { get; set; }

	/// <summary>Describes the compare function to use with respect to depth tests.</summary>
	public CompareFunc ZFunc { get; set; }

	/// <summary>If true, new depth values will be written to the zbuffer. Otherwise, the values remain unchanged.</summary>
	public bool ZWriteEnable { get; set; }

	/// <summary>This method sets all attributes to their default values.</summary>
	public void SetDefaults()
	{
	  CullMode = Cull.Cw;
	  // Writing depth with LessEqual lets later geometry at the same depth still pass the test.
	  ZWriteEnable = true;
	  ColorBufferEnable = true;
	  ZEnable = true;
	  ZFunc = CompareFunc.LessEqual;
	  SrcBlend = BlendFunc.One;
	  DstBlend = BlendFunc.Zero;
	  AlphaBlendEnable = false;
	  RenderToGeometryBuffer = false;
	}
  }
}
