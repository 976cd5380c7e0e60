/*
 * Collects the Label cells of two statistics grids into fixed arrays and adds helpers that animate
 * them. The team helper fills its array from the grid's first column, resets and animates a
 * progress bar, and colours a percentage label by its value. The individual helper fills its array
 * from column 1 of rows 0 to 4, then column 0 of row 4. Each constructor reads Grid.Children once,
 * so labels added to the grid later are not picked up.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;
using DalnoLia.Models;
using Microcharts;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace DalnoLia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StatisticsPage : ContentPage
	{
        class teamStatistics
        {
            /// <summary>
            /// Indexed by grid row minus one. For example, the label at row 3, column 0 lands in
            /// slot 2. Every cell at rows 1 to 8 of column 0 must be a Label, or the cast throws.
            /// </summary>
            public Label[] labelOfEveryElement=new Label[8];
            public teamStatistics(Grid TeamStatisticsView)
            {
                foreach (var cell in TeamStatisticsView.Children)
                    if (Grid.GetRow(cell) == 1 && Grid.GetColumn(cell) == 0 ||Grid.GetRow(cell) == 2 && Grid.GetColumn(cell) == 0
                        || Grid.GetRow(cell) == 3 && Grid.GetColumn(cell) == 0|| Grid.GetRow(cell) == 4 && Grid.GetColumn(cell) == 0
                        || Grid.GetRow(cell) == 5 && Grid.GetColumn(cell) == 0 || Grid.GetRow(cell) == 6 && Grid.GetColumn(cell) == 0
                        || Grid.GetRow(cell) == 7 && Grid.GetColumn(cell) == 0 || Grid.GetRow(cell) == 8 && Grid.GetColumn(cell) == 0)
                        labelOfEveryElement[Grid.GetRow(cell)-1] = (Label)cell;
            }
            public void createAnimation(ProgressBar progressBar, float number)
            {
                // Resetting to zero first makes every call replay the full 1250 ms fill, even when
                // the bar already shows a value.
                progressBar.Progress = 0;
                progressBar.ProgressTo(number, 1250, Easing.SinInOut);
            }
            public void colorForGrade(Label label)
            {
                // The text must be a number with an optional trailing '%'. For example, "45%"
                // parses to 45. Any other text makes float.Parse throw.
                float grade = float.Parse(label.Text.TrimEnd('%'));
                // A zero value stays plain black and bold. Any other value also starts black and
                // then turns to green.
                if (grade == 0)
                {
                    label.TextColor = Color.Black;
                    label.FontAttributes = FontAttributes.Bold;
                }
                else
                {
                    label.TextColor = Color.Black;
                    label.FontAttributes = FontAttributes.Bold;
                    ColorAnimation(label, Color.ForestGreen);
                }
            }

            void ColorAnimation(Label label, Color color)
            {
                // Both animations drive the text from black to the given colour over 2505 ms, in 16
                // ms steps. The two different handles keep one Commit from cancelling the other.
                var WhiteToBlack = new Animation(v => label.TextColor = Color.FromRgb(color.R * v, color.G * v, color.B * v), 0, 1);
                WhiteToBlack.Commit(label, "ColorAnimationBlack", 16, 2505, Easing.Linear);
                var BlackToWhite = new Animation(v => label.TextColor = Color.FromRgb(color.R * v, color.G * v, color.B * v), 0, 1);
                BlackToWhite.Commit(label, "ColorAnimationWhite", 16, 2505, Easing.Linear, (v, c) => label.FadeTo(1, 0));
            }
        }
        class individualStatistics
        {
            public Label[] labelOfEveryElement = new Label[6];
            public individualStatistics(Grid IndividualStatisticsView)
            {
                // j counts matches across all rows. With one label per cell, slots 0 to 4 hold
                // column 1 of rows 0 to 4, and slot 5 holds column 0 of row 4. A seventh match
                // would overflow the six-slot array.
                int j = 0;
                for (int i = 0; i < 5; i++)
                {
                    foreach (var cell in IndividualStatisticsView.Children)
                    {
                        if (Grid.GetRow(cell) == i && Grid.GetColumn(cell) == 1)
                        { labelOfEveryElement[j] = (Label)cell; j++; }
                    }
                    if (i == 4)
                    {
                        foreach (var cell in IndividualStatisticsView.Children)
                        {
                            if (Grid.GetRow(cell) == i && Grid.GetColumn(cell) == 0)
                            { labelOfEveryElement[j] = (Label)cell; j++; }
                        }
                    }
                }
            }
        }
    }
}
