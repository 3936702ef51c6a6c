/*
 * Base for every test class. Each test begins and ends with Host.Clear, output files go under one
 * temp folder, and helpers build textures pixel by pixel, save them as picture files and start the
 * app server.
 */
using System;
using System.IO;
using UnityEngine;
using AppServerStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty scene; pictures are made on the fly.</summary>
public abstract class TestBase : IDisposable
{
	protected static readonly string Dir = Path.Combine(Path.GetTempPath(), "dping-tests");

	protected TestBase()
	{
		Host.Clear();
		Screens.OutDir = Dir;
		NativeToolkit.GalleryFolder = Path.Combine(Dir, "gallery");
	}

	public void Dispose()
	{
		Host.Clear();
	}

	protected static Texture2D Texture(int w, int h, Func<int, int, Color> color)
	{
		var tex = new Texture2D(w, h);
		// x and y are passed as SetPixel takes them, so row 0 is the bottom row.
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++)
				tex.SetPixel(x, y, color(x, y));
		tex.Apply();
		return tex;
	}

	protected static string Picture(int w, int h, Func<int, int, Color> color)
	{
		return Screens.Save(Texture(w, h, color), "picture-" + Guid.NewGuid().ToString("N"));
	}

	protected static AppServer Server()
	{
		var server = AppServer.Start();
		// Points DataManager at the new server; the caller disposes it.
		DataManager.BaseURL = server.BaseURL;
		return server;
	}
}
