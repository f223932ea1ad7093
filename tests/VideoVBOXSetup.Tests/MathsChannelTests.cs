using System.Globalization;
using System.Threading;
using Xunit;

namespace VideoVBOXSetup.Tests
{
    /// <summary>
    /// MathsChannel's evaluation, driven by the loop of MathsChannelSetup.ok_Click (a WPF window,
    /// so the loop is reproduced here as it stands there).
    /// </summary>
    public class MathsChannelTests
    {
        /// <summary>
        /// MathsChannelSetup.ok_Click: under en-GB, evaluate until the text parses as a number, an
        /// evaluation fails or a pass changes nothing. Returns null where the dialog reports an
        /// error in the formula.
        /// </summary>
        private static double? CheckEquation(string s)
        {
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                string equation = s;
                string test = equation;
                double answer = default(double);
                bool solvable = true;
                while (solvable && !(double.TryParse(equation, out answer)))
                {
                    solvable = MathsChannel.EvaluateExpression(ref equation);
                    if (equation == test)
                    {
                        solvable = false;
                    }
                    test = equation;
                }
                return solvable ? answer : (double?)null;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }

        [Fact]
        public void AChannelEquationWithTestValuesGivesItsResult()
        {
            // 'G1'*'C2'+pi/2 with the test values 3.5 and 2 put in by the dialog.
            Assert.Equal(7 + System.Math.PI / 2, CheckEquation("3.5*2+pi/2").Value, 12);
        }

        [Fact]
        public void MultiplyAndDivideGoBeforeAddAndSubtractEachFromTheLeft()
        {
            Assert.Equal(2 - 3 * 4 + 8 / 2 / 2.0, CheckEquation("2-3*4+8/2/2").Value, 12);
        }

        [Fact]
        public void BracketsAndSignsChangeTheOrder()
        {
            Assert.Equal(-((2 + 3) * -(4 - 6)), CheckEquation("-((2+3)*-(4-6))").Value, 12);
        }

        [Fact]
        public void FunctionsTakeWorkedOutArgumentsAndNest()
        {
            Assert.Equal(System.Math.Sqrt(16) + System.Math.Pow(2, 3) - System.Math.Log10(System.Math.Abs(-100)), CheckEquation("sqrt(2*8)+pow(1+1,3)-log10(abs(-100))").Value, 12);
        }

        [Fact]
        public void AResultInScientificNotationIsReadBackInTheNextStep()
        {
            Assert.Equal(1E-05 * 3 + 1, CheckEquation("1E-05*3+1").Value, 12);
        }

        [Theory]
        [InlineData("2*(3+4")]
        [InlineData("2+3)")]
        [InlineData("2+*3")]
        [InlineData("sqrt(4,9)")]
        [InlineData("1/(2-2)")]
        [InlineData("sqrt(-1)")]
        public void AnEquationItCannotWorkOutIsRefused(string equation)
        {
            Assert.Null(CheckEquation(equation));
        }

        [Fact]
        public void EachFunctionTheHelpListsIsEvaluated()
        {
            foreach (MathsFunctionDefinition function in MathsChannel.AvailableFunctions)
            {
                string call = function.Usage.Replace("(x", "(0.5").Replace(",y", ",2");
                Assert.True(CheckEquation(call).HasValue, call);
            }
        }
    }
}
