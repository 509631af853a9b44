using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace EllaLor
{
    /// <summary>
    /// Fades a window's opacity; with m_AnimateTransparency off the window takes its end opacity at
    /// once.
    /// </summary>
    public static class FadeObject
    {
        public static bool m_AnimateTransparency = true;

        /// <param name="Owner">The window whose clock runs the fade.</param>
        /// <param name="Target">The window whose opacity changes.</param>
        public static void Fade(Window Owner, Window Target, double From, double To, int Milliseconds)
        {
            Target.BeginAnimation(UIElement.OpacityProperty, null);
            Target.Opacity = To;
            if (!m_AnimateTransparency || Milliseconds <= 0)
            {
                return;
            }

            DoubleAnimation Animation = new DoubleAnimation(From, To, new Duration(TimeSpan.FromMilliseconds(Milliseconds)));
            Storyboard.SetTarget(Animation, Target);
            Storyboard.SetTargetProperty(Animation, new PropertyPath(UIElement.OpacityProperty));

            Storyboard Fader = new Storyboard();
            Fader.FillBehavior = FillBehavior.Stop;
            Fader.Children.Add(Animation);
            Fader.Begin(Owner);
        }
    }
}
