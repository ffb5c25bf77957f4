using System;
using System.Diagnostics;
using System.Threading;
using Godot;
using Xunit;

// The stand-in's engine state (mouse, window flags, deferred calls) is shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReEdit.Tests;

// Each test runs the scene that the start builds, and quits it at its end.
public abstract class SceneTest : IDisposable
{
	protected readonly Main Scene = Program.BuildScene();
	protected SceneTree Tree;

	protected void Load() => Tree = Program.Load(Scene);

	protected void Frame() => Tree._Process(1.0 / 60);

	protected T Node<T>(string path) where T : class => Scene.GetNode<T>(path);

	protected void WaitFor(Func<bool> condition)
	{
		for (var watch = Stopwatch.StartNew(); !condition(); Thread.Sleep(16))
		{
			Assert.True(watch.Elapsed < TimeSpan.FromMinutes(1));
			Frame();
		}
	}

	protected void Quit()
	{
		if (Tree == null) return;
		Tree.Quit();
		Program.Run(Tree);
		Tree = null;
	}

	public void Dispose() => Quit();
}
