/*
 * Builds Unity layer masks from layer indices: MaskIn shifts 1 by the index and the MaskOut
 * overloads clear those bits from a mask. Presets holds indices, not bits, e.g. MaskIn(Player) is
 * 1 << 8 = 256.
 */
using System;

public class LayerModel
{
	[Flags]
	public enum Presets
	{
		Default = 0,
		TransparentFX = 1,
		IgnoreRaycast = 2,
		Water = 4,
		UI = 5,
		Player = 8,
		Boundary = 9,
		Sky = 0xA,
		SkyGlare = 0xB
	}

	public static int All => 268435455;

	public static int MaskIn(Presets id)
	{
		return 1 << (int)id;
	}

	public static int MaskOut(int mask, Presets id)
	{
		return mask & ~MaskIn(id);
	}

	public static int MaskOut(int mask, Presets id1, Presets id2)
	{
		return mask & ~(MaskIn(id1) | MaskIn(id2));
	}

	public static int MaskOut(int mask, Presets id1, Presets id2, Presets id3)
	{
		return mask & ~(MaskIn(id1) | MaskIn(id2) | MaskIn(id3));
	}

	public static int MaskOut(int mask, Presets id1, Presets id2, Presets id3, Presets id4)
	{
		return mask & ~(MaskIn(id1) | MaskIn(id2) | MaskIn(id3) | MaskIn(id4));
	}
}
