/*
 * Shows a full-screen compliment widget over the play board and removes it again through named
 * animations. Subclasses call Show or ShowRoutine with an animation id and a marker. Both load the
 * widget, hide any previous one, then size, attach and centre the new widget before running the
 * animation. activeVisual is the state these methods share: it holds the current widget until a
 * Hide animation starts on it.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core2.Common.Extensions;
using Lime;

namespace Match3.Game
{
  public abstract class Match3Compliment
  {
    private const string HideAnimationName = "Hide";
    private const string StartMarkerId = "Start";
    private readonly PlayBoard playBoard;
    protected readonly string complimentWidgetPath;
    /// <summary>
    /// Current widget; it is null before any show and after a Hide animation has started, but stays
    /// set if hiding found nothing to run.
    /// </summary>
    protected Widget activeVisual;

    protected Match3Compliment(PlayBoard playBoard, string complimentWidgetPath)
    {
      this.complimentWidgetPath = complimentWidgetPath;
      this.playBoard = playBoard;
    }

    public IEnumerator<object> HideRoutine()
    {
      // activeVisual is cleared before waiting, so a Show called during the hide animation will
      // not try to hide this widget a second time; if no Hide animation runs, nothing is awaited
      // and the widget stays active.
      if (TryAnimateActiveVisual(HideAnimationName, StartMarkerId, out var animation))
      {
        activeVisual = null;
        yield return animation;
      }
    }

    public void Hide()
    {
      if (TryAnimateActiveVisual(HideAnimationName, StartMarkerId, out _))
      {
        activeVisual = null;
      }
    }

    protected IEnumerator<object> ShowRoutine(string animationId, string markerId)
    {
      Widget visual = null;
      var isLoaded = false;

      // Only the callback sets isLoaded, so the loop below yields null on each step until loading
      // finishes.
      Cyvinix.Core2.Common.Extensions.WidgetExtensions.LoadInGameAssetAsync<Widget>(complimentWidgetPath,
        loadedAsset =>
        {
          // A null asset still sets isLoaded; the check after the loop handles it.
          visual = loadedAsset;
          isLoaded = true;
        }, false);

      while (!isLoaded)
      {
        yield return null;
      }

      if (visual == null)
      {
        yield break;
      }

      // The old widget is hidden only once the new one has loaded, so a failed load leaves the
      // current compliment in place.
      Hide();
      activeVisual = visual;
      AttachVisual(visual);

      if (TryAnimateActiveVisual(animationId, markerId, out var animation))
      {
        yield return animation;
      }
    }

    protected void Show(string animationId, string markerId)
    {
      var loadingDescriptor = new AssetsManager.LoadingDescriptor(
        complimentWidgetPath,
        AssetsManager.CachePolicy.Singleton,
        AssetsManager.PreloadAssetsType.Always);
      // Loads synchronously with a Singleton cache policy, so repeated calls can hand back a
      // widget that is already attached, which AttachVisual allows for.
      var visual = AssetsManager.Instance.Get<Widget>(loadingDescriptor, true).Value;
      if (visual == null)
      {
        return;
      }

      Hide();
      activeVisual = visual;
      AttachVisual(visual);
      TryAnimateActiveVisual(animationId, markerId, out _);
    }

    /// ReSharper disable once SuspiciousTypeConversion.Global
    /// ReSharper disable once SuggestBaseTypeForParameter
    private bool TryAnimateActiveVisual(string animationId, string markerId, out Animation animation)
    {
      // Fails without side effects when there is no widget, the animation id is missing, or the
      // marker cannot be run; animation is reset to null in each case.
      if(
        activeVisual == null ||
        !activeVisual.Animations.TryFind(animationId, out animation) ||
        !animation.TryRun(markerId))
      {
        animation = null;
        return false;
      }

      // The local copy lets the scheduled UnlinkAndDispose act on this widget even after callers
      // set activeVisual to null or replace it.
      var disposable = activeVisual;
      animation.ScheduleAssuredStopped(disposable.UnlinkAndDispose);

      return true;
    }

    private void AttachVisual(Widget visual)
    {
      visual.Size = new Vector2(Match3GlobalEnvironment.Instance.GameRootWidth, Match3GlobalEnvironment.Instance.GameRootHeight);
      // Only a parentless widget is pushed onto the frame's root, and that push is timed and
      // logged; a widget that is already attached is just resized, re-layered and re-centred.
      if (visual.Parent == null)
      {
        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
        visual.PushToNode(playBoard.Frame.GetRoot());
        stopwatch.Stop();
        Log.Instance.Info($"AttachVisual = {stopwatch.ElapsedMilliseconds} ms");
      }

      visual.Layer = Match3GlobalEnvironment.Instance.ComplimentLayer;
      visual.CenterOnParent();
    }
  }
}
