/*
 * Content-side control over the native controller. The two-argument GetContentList forwards with
 * true as its third argument. GetThumbnailFilePath resolves a content id to a file path through
 * GetContentInfo and GetPartitionPath. ScalingImage redraws an image at a fixed size and
 * re-encodes it as JPEG through EncodeJpeg and GetEncoder, lowering the quality until the result
 * fits a size limit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Ixtevik.SqvWriting;
using Ixtevik.SqvWriting.Type;

internal partial class ContentControl : BaseControl, IContentControl2
{
	private const string ContentInfoExtension = ".ci";

	/// <summary>
	/// Destroy runs first, and the finally makes sure base.Dispose(true) still clears the
	/// controller pointer if Destroy throws.
	/// </summary>
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			try
			{
				Destroy();
				return;
			}
			finally
			{
				base.Dispose(true);
			}
		}
		base.Dispose(false);
	}

	public unsafe ContentControl(ArthurController* arthurController) : base(arthurController)
	{
	}

	private void Destroy()
	{
		Ixtevik.Tracer.DtvTrace.Debug("ENTER " + "Ixtevik::SqvWriting::ContentControl::~ContentControl", "ContentControl");
		Ixtevik.Tracer.DtvTrace.Debug("LEAVE " + "Ixtevik::SqvWriting::ContentControl::~ContentControl", "ContentControl");
	}

	public virtual Dictionary<uint, ContentInfo> GetContentList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems)
	{
		return GetContentList(searchItems, sortItems, true);
	}

	/// <summary>
	/// A path is returned only when the content is neither Deleted nor Deleting, its partition path
	/// is non-empty and exists, and its thumbnail file exists. Every other case throws
	/// InvalidOperationException, and an unknown partition id gives ArgumentOutOfRangeException.
	/// </summary>
	private string GetThumbnailFilePath(uint contentId)
	{
		string result;
		try
		{
			ContentInfo contentInfo = GetContentInfo(contentId);
			if (contentInfo.DeleteState != DeleteState.Deleted && contentInfo.DeleteState != DeleteState.Deleting)
			{
				string text = GetPartitionPath(contentInfo.RecordParameter.PartitionId1);
				if (!string.IsNullOrEmpty(text) && Directory.Exists(text))
				{
					// This is plain concatenation, so the partition path must already end with a
					// separator: "/rec/" plus "t.jpg" gives "/rec/t.jpg".
					string path = text + contentInfo.ThumbnailFileName;
					if (!File.Exists(path))
					{
						Ixtevik.Tracer.DtvTrace.Debug("LOG " + "Ixtevik::SqvWriting::ContentControl::GetThumbnailFilePath" + " " + "thumbnail file not exists", "ContentControl");
						InvalidOperationException ex = new InvalidOperationException("Partition is not connected.");
						throw ex;
					}
					result = path;
					return result;
				}
				Ixtevik.Tracer.DtvTrace.Debug("LOG " + "Ixtevik::SqvWriting::ContentControl::GetThumbnailFilePath" + " " + "thumbnailFilePath is null", "ContentControl");
				InvalidOperationException ex2 = new InvalidOperationException("Partition is not connected.");
				throw ex2;
			}
			Ixtevik.Tracer.DtvTrace.Debug("LOG " + "Ixtevik::SqvWriting::ContentControl::GetThumbnailFilePath" + " " + "[ERROR] DeleteState:" + contentInfo.DeleteState.ToString(), "ContentControl");
			InvalidOperationException ex3 = new InvalidOperationException("File deleted.");
			throw ex3;
		}
		catch (ArgumentOutOfRangeException)
		{
			// Each catch clause rethrows unchanged, so callers see the original exception.
			throw;
		}
		catch (InvalidOperationException)
		{
			throw;
		}
		catch (Exception)
		{
			throw;
		}
		catch
		{
			throw;
		}
	}

	/// <summary>
	/// Looks the id up in the dictionary returned by e(), and an unknown id throws
	/// ArgumentOutOfRangeException. Every exception is traced before it is rethrown.
	/// </summary>
	private string GetPartitionPath(uint partitionId)
	{
		try
		{
			Dictionary<uint, PartitionInfo> dictionary = e();
			if (dictionary.ContainsKey(partitionId))
			{
				return dictionary[partitionId].Path;
			}
			ArgumentOutOfRangeException ex = new ArgumentOutOfRangeException("partitionId");
			throw ex;
		}
		catch (InvalidOperationException ex)
		{
			Ixtevik.Tracer.DtvTrace.Debug("EXCEPTION with message '" + ex.ToString() + "'", "ContentControl");
			throw;
		}
		catch (Exception ex2)
		{
			object wrapped = ex2 is RuntimeWrappedException ? ((RuntimeWrappedException)ex2).WrappedException : ex2;
			Ixtevik.Tracer.DtvTrace.Debug("non-CLR EXCEPTION with message '" + wrapped.ToString() + "'", "ContentControl");
			throw;
		}
	}

	/// <summary>
	/// Returns null when AspectCalculator.a classifies the image as neither Wide nor Normal. Wide
	/// images are drawn at 416x240 and Normal ones at 320x240, stretched to fill the whole target
	/// whatever the source proportions.
	/// </summary>
	private Stream ScalingImage(Stream source)
	{
		MemoryStream stream = null;
		Bitmap original = null;
		Bitmap scaled = null;
		Graphics graphics = null;
		try
		{
			original = new Bitmap(source);
			Size size = new Size(original.Width, original.Height);
			AspectRatio aspectRatio = AspectCalculator.a(size);
			switch (aspectRatio)
			{
			case AspectRatio.Wide:
				scaled = new Bitmap(416, 240);
				break;
			case AspectRatio.Normal:
				scaled = new Bitmap(320, 240);
				break;
			}
			if (scaled == null)
			{
				Ixtevik.Tracer.DtvTrace.Debug("LOG " + "Ixtevik::SqvWriting::ContentControl::ScalingImage" + " " + string.Format("[ERROR] Invalid aspect ratio:{0}x{1}", original.Width, original.Height), "ContentControl");
				return null;
			}
			graphics = Graphics.FromImage(scaled);
			graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			graphics.DrawImage(original, 0, 0, scaled.Width, scaled.Height);
			// Tries quality 100, 99 and so on down to 11, and stops at the first encoding of at
			// most 16380 bytes. If even quality 11 is larger, that quality-11 stream is returned
			// anyway.
			for (int quality = 100; quality > 10; quality--)
			{
				stream = (MemoryStream)EncodeJpeg(scaled, quality);
				if (stream.Length <= 16380L)
				{
					break;
				}
			}
			return stream;
		}
		finally
		{
			if (graphics != null)
			{
				graphics.Dispose();
			}
			if (original != null)
			{
				original.Dispose();
			}
			if (scaled != null)
			{
				scaled.Dispose();
			}
		}
	}

	/// <summary>
	/// Returns the first installed encoder whose FormatID equals the format's Guid, or null if none
	/// matches.
	/// </summary>
	private ImageCodecInfo GetEncoder(ImageFormat format)
	{
		ImageCodecInfo[] imageEncoders = ImageCodecInfo.GetImageEncoders();
		for (int i = 0; i < imageEncoders.Length; i++)
		{
			ImageCodecInfo codec = imageEncoders[i];
			Guid guid = format.Guid;
			if (codec.FormatID == guid)
			{
				return codec;
			}
		}
		return null;
	}

	/// <summary>
	/// Saves the bitmap as JPEG into a new MemoryStream with a single Quality parameter. The stream
	/// is returned as written, not rewound, and the caller owns it.
	/// </summary>
	private Stream EncodeJpeg(Bitmap bitmap, int quality)
	{
		EncoderParameters parameters = null;
		MemoryStream stream = new MemoryStream();
		try
		{
			parameters = new EncoderParameters(1);
			EncoderParameter encoderParameter = new EncoderParameter(Encoder.Quality, (long)quality);
			parameters.Param[0] = encoderParameter;
			ImageCodecInfo encoder = GetEncoder(ImageFormat.Jpeg);
			bitmap.Save(stream, encoder, parameters);
		}
		finally
		{
			if (parameters != null)
			{
				parameters.Dispose();
			}
		}
		return stream;
	}
}
