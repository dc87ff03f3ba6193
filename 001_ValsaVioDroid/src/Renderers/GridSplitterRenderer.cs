/*
 * Turns drags on the native view into resize steps for the GridSplitter element. Each Move passes
 * the finger's raw-screen movement since the previous event to UpdateGrid, converted from pixels
 * to device-independent units. At density 2, a 40-pixel move sends 20.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross;
using ValsaVio.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(GridSplitter), typeof(ValsaVio.Droid.Renderers.GridSplitterRenderer))]

namespace ValsaVio.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class GridSplitterRenderer : VisualElementRenderer<GridSplitter>
    {
        private Point _lastPoint;

        public GridSplitterRenderer(Context context)
            : base(context)
        {            
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            switch(e.Action) 
            {             
                case MotionEventActions.Down:
                    _lastPoint = new Point(e.RawX, e.RawY);
                    break;

                case MotionEventActions.Move:
                    Element.UpdateGrid(Context.FromPixels(e.RawX - _lastPoint.X), Context.FromPixels(e.RawY - _lastPoint.Y));
                    _lastPoint = new Point(e.RawX, e.RawY);
                    break;
            }
            // Returning true consumes every touch, including Down, so this view keeps receiving
            // the following Move events.
            return true;
        }
    }
}
