/*
 * Code-behind for the gear design user control. A static constructor builds the brushes and the
 * dash pattern once for all instances, and the instance constructor loads the XAML. The remaining
 * members are handlers for data-context, view-model property, mesh diagram size and load events,
 * and drawing helpers that take their origin, scale, brush and dash as parameters.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using CatiaAider.Modules.GearDesignModule.ViewModels;
using CatiaAider.Modules.GearDesignModule.Models;

namespace CatiaAider.Modules.GearDesignModule.Views;

public partial class GearDesignView : UserControl
{
    /// <summary>
    /// Static, so one set of brushes is shared by every instance of the view.
    /// </summary>
    private static readonly Brush BlueBrush;
    private static readonly Brush GreenBrush;
    private static readonly Brush LightGrayBrush;
    private static readonly Brush GrayBrush;
    private static readonly Brush DarkGrayBrush;
    private static readonly DoubleCollection DashDotPattern;

    private bool _subscribed;

    static GearDesignView()
    {
        BlueBrush = new SolidColorBrush(Color.FromRgb(27, 111, 216));
        GreenBrush = new SolidColorBrush(Color.FromRgb(46, 125, 50));
        LightGrayBrush = new SolidColorBrush(Color.FromRgb(158, 158, 158));
        GrayBrush = new SolidColorBrush(Color.FromRgb(85, 85, 85));
        DarkGrayBrush = new SolidColorBrush(Color.FromRgb(68, 68, 68));
        // WPF reads StrokeDashArray entries as multiples of the stroke thickness, so 4, 2, 1, 2
        // draws dash, gap, dot, gap; at thickness 1.5 that is 6, 3, 1.5 and 3 units.
        var dash = new DoubleCollection();
        dash.Add(4d);
        dash.Add(2d);
        dash.Add(1d);
        dash.Add(2d);
        DashDotPattern = dash;
    }

    public GearDesignView()
    {
        // Loads the XAML-defined content; named elements can only be used after this call.
        InitializeComponent();
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
    }

    private void AttachViewModel(GearDesignViewModel viewModel)
    {
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
    }

    private void MeshDiagram_SizeChanged(object sender, SizeChangedEventArgs e)
    {
    }

    private void Redraw()
    {
    }

    private void DrawMeshDiagram(GearDesignViewModel viewModel, GearPairResult result, GearPairInput input, double width, double height)
    {
    }

    private void DrawPolyline(IReadOnlyList<(double X, double Y)> pts, double originX, double originY, double scale, Brush brush, double thickness = 1d)
    {
    }

    private void DrawCircle(double centerX, double centerY, double radius, Brush brush, double thickness, DoubleCollection dash)
    {
    }

    private void DrawLine(double x1, double y1, double x2, double y2, Brush brush, double thickness, DoubleCollection? dash = null)
    {
    }

    private void DrawCenterMark(double x, double y)
    {
    }

    private void DrawOverlay(double width, double height, bool visible)
    {
    }

    private void DrawLabel(string text, double x, double y, Brush brush, bool bold = false, bool centered = false)
    {
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
    }
}
