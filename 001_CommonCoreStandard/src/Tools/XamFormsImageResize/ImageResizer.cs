// ReSharper disable CheckNamespace
using System.Threading.Tasks;

namespace Common.CoreStandard.Tools.XamFormsImageResize
{
	public static class ImageResizer
	{
		public static async Task<byte[]> ResizeImage (byte[] imageData, float width, float height)
		{
			return null;
		}
	}
}
