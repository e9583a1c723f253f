/*
 * Five-star call rating control. QualityOrEnabledChanged repaints the stars from Quality and
 * IsEnabled, and the mouse handlers paint a hover preview over that. Each handler gets a star's
 * number by parsing its name, and all handlers do nothing while the control is disabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Breeze2.Views.Call
{
    public class CallFeedbackStar : Button
    {
        public static readonly DependencyProperty ShowTextProperty = DependencyProperty.Register("ShowText", typeof(bool), typeof(CallFeedbackStar), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty LightTextProperty = DependencyProperty.Register("LightText", typeof(bool), typeof(CallFeedbackStar), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// No default is given, so FillInStar starts false.
        /// </summary>
        public static readonly DependencyProperty FillInStarProperty = DependencyProperty.Register("FillInStar", typeof(bool), typeof(CallFeedbackStar));

        public bool ShowText
        {
            get { return (bool)GetValue(ShowTextProperty); }
            set { SetValue(ShowTextProperty, value); }
        }

        public bool LightText
        {
            get { return (bool)GetValue(LightTextProperty); }
            set { SetValue(LightTextProperty, value); }
        }

        public bool FillInStar
        {
            get { return (bool)GetValue(FillInStarProperty); }
            set { SetValue(FillInStarProperty, value); }
        }
    }

    public partial class CallFeedbackView : UserControl
    {
        public static readonly DependencyProperty QualityProperty = DependencyProperty.Register("Quality", typeof(int), typeof(CallFeedbackView),
                                                                        new FrameworkPropertyMetadata(Quality_Changed));

        public int Quality
        {
            get { return (int)GetValue(QualityProperty); }
            set { SetValue(QualityProperty, value); }
        }

        static private void Quality_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as CallFeedbackView;
            if (control != null)
            {
                control.QualityOrEnabledChanged();
            }
        }

        /// <summary>
        /// Ordered Star1 to Star5, so index i is the star for rating i + 1. It is filled after
        /// InitializeComponent because the named elements exist only then.
        /// </summary>
        readonly CallFeedbackStar[] _stars;

        public CallFeedbackView()
        {
            InitializeComponent();
            _stars = new CallFeedbackStar[] { Star1, Star2, Star3, Star4, Star5 };
        }

        private void CallFeedbackView_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            QualityOrEnabledChanged();
        }

        /// <summary>
        /// A disabled, unrated control dims every star to 0.35, unfilled with dark text. Otherwise
        /// the first Quality stars are filled, and only star Quality - 1 shows its text, in dark.
        /// For Quality 3, stars 1 to 3 fill and star 3 shows dark text; for 0, nothing fills and no
        /// text shows.
        /// </summary>
        private void QualityOrEnabledChanged()
        {
            if (!IsEnabled && Quality == 0)
            {
                foreach (var star in _stars)
                {
                    star.ShowText = true;
                    star.LightText = false;
                    star.FillInStar = false;
                    star.Opacity = 0.35;
                }
            }
            else
            {
                for (int i = 0; i < _stars.Length; ++i)
                {
                    var star = _stars[i];
                    star.FillInStar = i < Quality;
                    star.ShowText = i == Quality - 1;
                    star.LightText = !(i == Quality - 1);
                    // Inside this branch the condition is always true, so the opacity is 1.0.
                    star.Opacity = !(Quality == 0 && ! IsEnabled) ? 1.0 : 0.35;
                }
            }
        }

        private void Star_MouseEnter(object sender, MouseEventArgs e)
        {
            if (! IsEnabled)
            {
                return;
            }

            var star = sender as CallFeedbackStar;
            if (star != null)
            {
                // "Star4" becomes 4; a name not in that form makes int.Parse throw.
                var num = int.Parse(star.Name.Replace("Star", ""));
                // Stars up to the hovered one fill, and only the hovered star keeps dark text; the
                // rest are unfilled with light text.
                for (int i = 0; i < num; ++i)
                {
                    _stars[i].FillInStar = true;
                    _stars[i].LightText = !(i == num - 1);
                }

                for (int i = num; i < _stars.Length; ++i)
                {
                    _stars[i].FillInStar = false;
                    _stars[i].LightText = true;
                }
            }
        }

        private void Star_MouseLeave(object sender, MouseEventArgs e)
        {
            if (! IsEnabled)
            {
                return;
            }

            var star = sender as CallFeedbackStar;
            if (star != null)
            {
                var num = int.Parse(star.Name.Replace("Star", ""));
                // Starts at the left star itself: leaving Star3 unfills stars 3 to 5 and keeps 1
                // and 2 filled until the next MouseEnter repaints them.
                for (int i = num - 1; i < _stars.Length; ++i)
                {
                    _stars[i].FillInStar = false;
                    _stars[i].LightText = true;
                }
            }
        }

        private void RatingStackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            if (! IsEnabled)
            {
                return;
            }

            // Leaving the whole row clears the hover preview and repaints the stars from Quality.
            foreach (var star in _stars)
            {
                star.FillInStar = false;
                star.LightText = false;
            }
            QualityOrEnabledChanged();
        }
    }
}
