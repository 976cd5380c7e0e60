// Stands in for Lottie.Forms' AnimationView: a plain view holding its animation and whether it plays; nothing is drawn.
using Xamarin.Forms;

namespace Lottie.Forms
{
    public enum RepeatMode
    {
        Restart = 1,
        Reverse = 2
    }

    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(
            nameof(Animation), typeof(string), typeof(AnimationView), null);

        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(
            nameof(AutoPlay), typeof(bool), typeof(AnimationView), true);

        public static readonly BindableProperty RepeatModeProperty = BindableProperty.Create(
            nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView), RepeatMode.Restart);

        public static readonly BindableProperty IsAnimatingProperty = BindableProperty.Create(
            nameof(IsAnimating), typeof(bool), typeof(AnimationView), false);

        public string Animation
        {
            get { return (string)GetValue(AnimationProperty); }
            set { SetValue(AnimationProperty, value); }
        }

        public bool AutoPlay
        {
            get { return (bool)GetValue(AutoPlayProperty); }
            set { SetValue(AutoPlayProperty, value); }
        }

        public RepeatMode RepeatMode
        {
            get { return (RepeatMode)GetValue(RepeatModeProperty); }
            set { SetValue(RepeatModeProperty, value); }
        }

        public bool IsAnimating
        {
            get { return (bool)GetValue(IsAnimatingProperty); }
            private set { SetValue(IsAnimatingProperty, value); }
        }

        public void PlayAnimation()
        {
            IsAnimating = true;
        }

        public void StopAnimation()
        {
            IsAnimating = false;
        }

        // An animation set on an auto-playing view starts at once.
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == AnimationProperty.PropertyName && AutoPlay && Animation != null)
            {
                PlayAnimation();
            }
        }
    }
}
