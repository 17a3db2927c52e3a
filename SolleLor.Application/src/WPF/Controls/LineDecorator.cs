/*
 * Wraps one Line used as a spinner spoke, rotating it about the point (10,10) and choosing its
 * stroke from two flags, filled and highlighted. Fill and SetHighlighted restyle the line only
 * when the flag actually changes.
 */
using System.Windows.Media;
using System.Windows.Shapes;

namespace SolleLor.Application.WPF.Controls
{
    public class LineDecorator
    {
        public LineDecorator(Line backingLine)
        {
            BackingLine = backingLine;
            // Angle casts RenderTransform back to RotateTransform, so this transform must not be
            // replaced.
            BackingLine.RenderTransform = new RotateTransform(0, 10, 10);
        }

        public Line BackingLine { get; }

        public double Angle 
        { 
            get => ((RotateTransform)BackingLine.RenderTransform).Angle;
            set => ((RotateTransform)BackingLine.RenderTransform).Angle = value;
        }

        public bool IsFilled { get; private set; }

        public void Fill(bool isFilled)
        {
            if (IsFilled != isFilled)
            {
                IsFilled = isFilled;
                Update();
            }
        }

        public bool Highlighted { get; private set; }

        public void SetHighlighted(bool isHighlighted)
        {
            if (Highlighted == isHighlighted)
                return;

            Highlighted = isHighlighted;
            Update();
        }

        public void Update()
        {
            // A highlight shows in both states: a filled spoke turns from dim gray to black, an
            // unfilled one thickens from 1 to 2.
            if (IsFilled)
            {
                BackingLine.StrokeThickness = 2;
                BackingLine.Stroke = Highlighted ? Brushes.Black : Brushes.DimGray;
            }
            else
            {
                BackingLine.Stroke = Brushes.Gainsboro;
                BackingLine.StrokeThickness = Highlighted ? 2 : 1;
            }
        }
    }
}
