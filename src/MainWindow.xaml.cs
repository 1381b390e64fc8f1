using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ArtilleryCalculator;

internal class Calculator
{
    public double DistanceCannonToTarget { get; }

    public double AzimuthCannonToTarget { get; }

    public Calculator(double distanceToCannon, double azimuthToCannon, double distanceToTarget, double azimuthToTarget)
    {
        var distanceSpotterToTarget = distanceToTarget; // a
        var distanceSpotterToCannon = distanceToCannon; // b

        var azimuthSpotterToTarget = AngleToCircle(azimuthToTarget);
        var azimuthSpotterToCannon = AngleToCircle(azimuthToCannon);

        // Angle at the spotter between the two rays. Both bearings are already in [0, 2π), so this
        // lies in (-2π, 2π).
        var angleCannonSpotterTarget = azimuthSpotterToCannon - azimuthSpotterToTarget; // γ

        // Law of cosines. The sign of γ and any full turns do not matter, since cos is even and
        // periodic. Example: a = 3, b = 4, γ = 90° gives c = 5. With the target on the cannon,
        // rounding can leave the sum just below 0, where Sqrt gives NaN, so it is held at 0.
        var distanceCannonToTarget = Math.Sqrt(Math.Max(0, Math.Pow(distanceSpotterToTarget, 2) + Math.Pow(distanceSpotterToCannon, 2) - 2 * distanceSpotterToTarget * distanceSpotterToCannon * Math.Cos(angleCannonSpotterTarget))); // c

        // Angle at the cannon, from the law of cosines solved for β. Acos returns a value in [0,
        // π], so the side is chosen separately below. When the three points lie on one line,
        // rounding can push the ratio just past ±1, where Acos gives NaN, so it is clamped.
        var angleSpotterCannonTarget = Math.Acos(Math.Clamp((-Math.Pow(distanceSpotterToTarget, 2) + Math.Pow(distanceSpotterToCannon, 2) + Math.Pow(distanceCannonToTarget, 2)) / (2 * distanceSpotterToCannon * distanceCannonToTarget), -1, 1)); // β

        // The cannon-to-spotter bearing is the spotter-to-cannon bearing plus or minus π. Turn
        // from it by β toward the target's side. The side follows the sign of γ, flipped when |γ|
        // exceeds π because the bearing difference wrapped past north. A γ of 0 still turns, as β
        // is π when the target lies beyond the cannon on the same bearing. Example: cannon at 0° and
        // 100 m, target at 90° and 100 m. Then γ = -90°, c = 141.4 m, β = 45°, and the result is
        // 180° - 45° = 135°.
        var azimuthCannonToTarget = azimuthSpotterToCannon + (azimuthSpotterToCannon > Math.PI ? -Math.PI : Math.PI) + (Math.Abs(angleCannonSpotterTarget) > Math.PI ? -Math.Sign(angleCannonSpotterTarget) : Math.CopySign(1, angleCannonSpotterTarget)) * angleSpotterCannonTarget;

        DistanceCannonToTarget = distanceCannonToTarget;
        // With the spotter at the cannon (b = 0), or the target on it (c = 0), β is 0/0. The
        // spotter's own bearing to the target is then the answer.
        AzimuthCannonToTarget = AngleToCircle(distanceSpotterToCannon == 0 || distanceCannonToTarget == 0 ? azimuthSpotterToTarget : azimuthCannonToTarget);
    }

    public static double ToDeg(double rad) => rad / Math.PI * 180;
    public static double ToRad(double deg) => deg / 180 * Math.PI;

    public static double AngleToCircle(double rad)
    {
        // C# % keeps the sign of the dividend, so negatives are shifted up below. The result lies
        // in [0, 2π).
        rad %= Math.PI * 2;

        if (rad < 0)
            rad += Math.PI * 2;
        return rad;
    }
}

/// <summary>
///     Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow
{
    /// <summary>
    /// Also matches partial entries such as "", "-" or ".", so typing is not blocked. Those fail to
    /// parse, and the result is cleared.
    /// </summary>
    private static Regex regexValidateInput = new(@"^-?[0-9]*\.?[0-9]*$");
    public MainWindow()
    {
        InitializeComponent();

        this.txtSpotterToCannonDistance.TextChanged += TextChanged;
        this.txtSpotterToCannonAzimuth.TextChanged += TextChanged;
        this.txtSpotterToTargetDistance.TextChanged += TextChanged;
        this.txtSpotterToTargetAzimuth.TextChanged += TextChanged;

        this.txtSpotterToCannonDistance.PreviewTextInput += PreviewTextInputNumericFilter;
        this.txtSpotterToCannonAzimuth.PreviewTextInput += PreviewTextInputNumericFilter;
        this.txtSpotterToTargetDistance.PreviewTextInput += PreviewTextInputNumericFilter;
        this.txtSpotterToTargetAzimuth.PreviewTextInput += PreviewTextInputNumericFilter;

        Version? version = Assembly.GetEntryAssembly()!.GetName().Version;
        this.Title += $" - {version!.Major}.{version.Minor}.{version.Revision}";

        this.butSaveCoordinates.Click += ButSaveCoordinates_Click;
    }

    private void ButSaveCoordinates_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(this.txtCannonToTargetDistance.Text) || string.IsNullOrWhiteSpace(this.txtCannonToTargetAzimuth.Text))
            return;

        // A newline is added only when the last line has text. Each saved result then gets its own
        // line without blank lines between.
        var lines = this.txtNotes.Text.Split('\n');
        if (lines.Length > 0 && !string.IsNullOrEmpty(lines.Last()))
        {
            this.txtNotes.Text += "\n";
        }

        this.txtNotes.Text += $"{txtCannonToTargetDistance.Text} m, {txtCannonToTargetAzimuth.Text}°";
    }

    private void PreviewTextInputNumericFilter(object sender, TextCompositionEventArgs e)
    {
        if (sender is not TextBox textBox) return;

        // The filter tests the text as it would read after this insertion at the caret.
        var text = textBox.Text.Insert(textBox.CaretIndex, e.Text);

        e.Handled = !regexValidateInput.IsMatch(text);
    }

    private void TextChanged(object sender, TextChangedEventArgs e)
    {
        UpdateValues();
    }

    private void SetResult(double distance, double azimuth)
    {
        this.txtCannonToTargetDistance.Text = distance.ToString("F1");
        this.txtCannonToTargetAzimuth.Text = Calculator.ToDeg(azimuth).ToString("F1");
    }

    private void ResetResult()
    {
        this.txtCannonToTargetDistance.Text = "";
        this.txtCannonToTargetAzimuth.Text = "";
    }

    private void UpdateValues()
    {
        try
        {

            // Invariant culture makes "." the decimal separator, matching the input filter on any
            // locale.
            if (!double.TryParse(this.txtSpotterToCannonDistance.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out var distanceToCannon))
            {
                ResetResult();
                return;
            }

            if (!double.TryParse(this.txtSpotterToCannonAzimuth.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out var azimuthToCannon))
            {
                ResetResult();
                return;
            }

            if (!double.TryParse(this.txtSpotterToTargetDistance.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out var distanceToTarget))
            {
                ResetResult();
                return;
            }

            if (!double.TryParse(this.txtSpotterToTargetAzimuth.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out var azimuthToTarget))
            {
                ResetResult();
                return;
            }

            // Calculator works in radians.
            var calc = new Calculator(distanceToCannon, Calculator.ToRad(azimuthToCannon), distanceToTarget, Calculator.ToRad(azimuthToTarget));

            SetResult(calc.DistanceCannonToTarget, calc.AzimuthCannonToTarget);
        }
        catch (Exception ex)
        {
            // On an exception the result boxes keep their previous values.
            Console.WriteLine(ex.ToString());
        }
    }
}
