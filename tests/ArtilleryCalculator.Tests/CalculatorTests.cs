using System.Globalization;
using Xunit;

namespace ArtilleryCalculator.Tests;

/// <summary>
///     The window's calculation, called as MainWindow.UpdateValues calls it and read to one
///     decimal as SetResult shows it.
/// </summary>
public class CalculatorTests
{
    /// <summary>
    /// Rows worked out on a map with the spotter at the origin and azimuths clockwise from north.
    /// Each row rests on another branch: the side of the turn, the bearing difference wrapping
    /// past north, the turn going below 0°, and a negative azimuth as typed, for the cannon and, past
    /// a full turn, for the target. The last three put the points on one line: the target beyond
    /// the cannon on the same bearing, on the far side of the spotter, and on the cannon, where
    /// rounding must not turn the result into NaN.
    /// </summary>
    [Theory]
    [InlineData(100, 0, 100, 90, "141.4", "135.0")]
    [InlineData(300, 90, 400, 0, "500.0", "323.1")]
    [InlineData(100, 350, 100, 10, "34.7", "90.0")]
    [InlineData(100, 190, 100, 280, "141.4", "325.0")]
    [InlineData(100, -200, 100, 250, "141.4", "295.0")]
    [InlineData(100, 0, 100, -400, "68.4", "250.0")]
    [InlineData(100, 0, 200, 0, "100.0", "0.0")]
    [InlineData(248.7, 168.1, 110.7, 348.1, "359.4", "348.1")]
    [InlineData(995.3, 114.7, 995.3, 114.7, "0.0", "114.7")]
    public void CannonToTargetFromTheSpottersTwoReadings(double distanceToCannon, double azimuthToCannon, double distanceToTarget, double azimuthToTarget, string distance, string azimuth)
    {
        var calc = new Calculator(distanceToCannon, Calculator.ToRad(azimuthToCannon), distanceToTarget, Calculator.ToRad(azimuthToTarget));

        Assert.Equal(distance, calc.DistanceCannonToTarget.ToString("F1", CultureInfo.InvariantCulture));
        Assert.Equal(azimuth, Calculator.ToDeg(calc.AzimuthCannonToTarget).ToString("F1", CultureInfo.InvariantCulture));
    }
}
