// Stand-in for the scanner's default overlay (not served): the two captions, shown as labels.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Shows TopText and BottomText as two stacked labels, each property's change callback copying
    /// the new value into its label.
    /// </summary>
    public class ZXingDefaultOverlay : StackLayout
    {
        public static readonly BindableProperty TopTextProperty = BindableProperty.Create(nameof(TopText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty, propertyChanged: (b, o, n) => ((ZXingDefaultOverlay)b).m_lblTop.Text = (string)n);
        public static readonly BindableProperty BottomTextProperty = BindableProperty.Create(nameof(BottomText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty, propertyChanged: (b, o, n) => ((ZXingDefaultOverlay)b).m_lblBottom.Text = (string)n);

        private readonly Label m_lblTop = new Label();
        private readonly Label m_lblBottom = new Label();

        public ZXingDefaultOverlay()
        {
            Children.Add(m_lblTop);
            Children.Add(m_lblBottom);
        }

        public string TopText
        {
            get => (string)GetValue(TopTextProperty);
            set => SetValue(TopTextProperty, value);
        }

        public string BottomText
        {
            get => (string)GetValue(BottomTextProperty);
            set => SetValue(BottomTextProperty, value);
        }
    }
}
