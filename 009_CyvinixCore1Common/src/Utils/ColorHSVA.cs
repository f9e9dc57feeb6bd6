/*
 * Stores a color as hue in degrees plus saturation, value and alpha in 0..1, and converts from and
 * to Lime's Color4 with its byte channels.
 */
using Lime;
using System;

namespace Cyvinix.Core1.Common.Utils
{
    public readonly struct ColorHSVA
    {
        private readonly float h;
	    private readonly float s;
        private readonly float v;
	    private readonly float a;

        public ColorHSVA(float hue, float saturation, float value, float alpha = 1f)
        {
	        h = hue;
	        s = saturation;
	        v = value;
	        a = alpha;
        }

	    public static ColorHSVA FromRGBA(Color4 rgb)
	    {
	    	var max = Math.Max(rgb.R, Math.Max(rgb.G, rgb.B));
	    	var min = Math.Min(rgb.R, Math.Min(rgb.G, rgb.B));
	    	// Saturation is 1 - min/max over the channels, and value is max scaled to 0..1; black
	    	// gets saturation 0.
	    	return new ColorHSVA(
	    		GetHue(rgb),
	    		max == 0 ? 0 : (1f - (1f * min / max)), 
	    		max / 255f,
	    		rgb.A / 255f);
	    }

	    public Color4 ToRGBA()
	    {
	    	byte alpha = (byte)(a * 255);
		    // hi picks the 60-degree sector and f the position within it; for h = 120, s = 1, v =
		    // 1, this gives hi = 2, f = 0, p = 0 and t = 0, so the result is (0, 255, 0).
		    int hi = Convert.ToInt32(Math.Floor(h / 60)) % 6;
		    float f = h / 60 - (float)Math.Floor(h / 60);

		    byte value = Convert.ToByte(v * 255);
		    byte p = Convert.ToByte(value * (1f - s));
		    byte q = Convert.ToByte(value * (1f - (f * s)));
		    byte t = Convert.ToByte(value * (1f - ((1f - f) * s)));

		    switch (hi)
		    {
		        case 0:
		            return new Color4(value, t, p, alpha);
		        case 1:
		            return new Color4(q, value, p, alpha);
		        case 2:
		            return new Color4(p, value, t, alpha);
		        case 3:
		            return new Color4(p, q, value, alpha);
		        case 4:
		            return new Color4(t, p, value, alpha);
		        default:
		            return new Color4(value, p, q, alpha);
		    }
	    }

	    /// <summary>
	    /// Returns degrees in [0, 360), with grey giving 0. When channels tie for the maximum, the
	    /// later branch wins: R = G = 255, B = 0 gives 420 in the red branch, then 60 in the green
	    /// branch.
	    /// </summary>
	    private static float GetHue(Color4 rgb)
        {
	        int R = rgb.R;
            int G = rgb.G;
            int B = rgb.B;

            byte min = (byte)Math.Min(R, Math.Min(G, B));
            byte max = (byte)Math.Max(R, Math.Max(G, B));

            if (max == min)
            {
                return 0;
            }

            float delta = max - min;
            float r = ((max - R) / delta);
            float g = ((max - G) / delta);
            float b = ((max - B) / delta);
            float hue = 0f;

            if (R == max)
                hue = 60 * (6 + b - g);
            
            if (G == max)
                hue = 60 * (2 + r - b);
                
            if (B == max)
                hue = 60 * (4 + g - r);

            // Pure red gives 60 * 6 = 360 in the red branch, which wraps to 0 here.
            if (hue >= 360)
                hue -= 360;

            return hue;
        }
    }
}
