/*
 * Groups the display choices for highlighting a clash: model and point colors, hiding other items,
 * zooming to it, transparency with its value, and drawing lines or spheres.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Timers;
using System.Windows.Forms;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Interop.ComApi;
using SelviZa.CbcIO;
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;
using System.Windows.Threading;
using Autodesk.Navisworks.Api.Plugins;
using Color = System.Drawing.Color;

namespace Zaldevel
{
	public struct HighLightOption
	{
		public Color ModelColor;
		public Color PointColor;
		public bool IsHideOther;
		public bool IsZoomTo;
		public double TransparentValue;
		public bool IsTransparent;

		public bool IsModelColor { get; set; }
		public bool IsDrawLine;
		public bool IsDrawSphere;
	}
}
