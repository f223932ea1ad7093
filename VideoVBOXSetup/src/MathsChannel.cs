using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace VideoVBOXSetup
{
    /// <summary>
    /// A channel the unit computes from an equation over data sources. The static members hold the
    /// functions an equation may use and evaluate a test equation one step at a time, the way
    /// MathsChannelSetup checks it: each EvaluateExpression call evaluates one function, removes
    /// one pair of brackets around a number or works out one operator, until a number is left.
    /// </summary>
    public class MathsChannel
    {
        /// <summary>
        /// A number as the text of an equation holds it, with an optional sign and exponent.
        /// </summary>
        private const string Number = @"[-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?";

        private static readonly Dictionary<string, Func<double[], double>> Evaluators = new Dictionary<string, Func<double[], double>>();
        private static readonly Regex NumberOnly = new Regex(@"^\s*" + Number + @"\s*$");
        private static readonly Regex Pi = new Regex(@"\bpi\b", RegexOptions.IgnoreCase);
        private static readonly Regex BracketedNumber = new Regex(@"(?<![\w.])\(\s*(" + Number + @")\s*\)");
        private static readonly Regex InnermostBrackets = new Regex(@"\(([^()]*)\)");
        private static readonly Regex Operand = new Regex(@"\G\s*([-+]*(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?)");
        private static readonly Regex Operator = new Regex(@"\G\s*([-+*/])");

        /// <summary>
        /// Builds the list of functions.
        /// </summary>
        static MathsChannel()
        {
            AvailableFunctions = new List<MathsFunctionDefinition>();
            Define("abs", "Absolute value of x", a => Math.Abs(a[0]));
            Define("acos", "Arc cosine of x, in radians", a => Math.Acos(a[0]));
            Define("asin", "Arc sine of x, in radians", a => Math.Asin(a[0]));
            Define("atan", "Arc tangent of x, in radians", a => Math.Atan(a[0]));
            Define("cos", "Cosine of x radians", a => Math.Cos(a[0]));
            Define("exp", "e raised to the power x", a => Math.Exp(a[0]));
            Define("log", "Natural logarithm of x", a => Math.Log(a[0]));
            Define("log10", "Base 10 logarithm of x", a => Math.Log10(a[0]));
            Define("pow", "x raised to the power y", a => Math.Pow(a[0], a[1]), "x", "y");
            Define("sin", "Sine of x radians", a => Math.Sin(a[0]));
            Define("sqrt", "Square root of x", a => Math.Sqrt(a[0]));
            Define("tan", "Tangent of x radians", a => Math.Tan(a[0]));
            MathsFunctionsRegEx = string.Join("|", AvailableFunctions.Select(f => f.Name).OrderByDescending(name => name.Length));
        }

        /// <summary>
        /// Gets the functions an equation may use.
        /// </summary>
        public static List<MathsFunctionDefinition> AvailableFunctions { get; private set; }

        /// <summary>
        /// Gets a pattern that matches the name of any available function.
        /// </summary>
        public static string MathsFunctionsRegEx { get; private set; }

        /// <summary>
        /// Gets a pattern that matches the other parts of an equation: pi, a number, an operator,
        /// a bracket or a comma.
        /// </summary>
        public static string StandardSymbolsRegEx
        {
            get { return @"pi|(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?|[-+*/(),]"; }
        }

        /// <summary>
        /// Gets or sets the channel's name.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the description the unit logs the channel under.
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the equation as the user typed it, with data sources as tokens like 'C3'.
        /// </summary>
        public string Equation { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the equation with the data sources named as the unit knows them.
        /// </summary>
        public string FormattedEquation { get; set; } = string.Empty;

        /// <summary>
        /// Gets the data sources the equation uses, one entry per occurrence.
        /// </summary>
        public List<object> DataSources { get; } = new List<object>();

        /// <summary>
        /// Evaluates one step of an equation of numbers, available functions, pi, + - * / and
        /// brackets. Functions whose arguments are numbers go first, then brackets around a
        /// number, then the innermost bracket, where * and / go before + and -, each from the
        /// left.
        /// </summary>
        /// <param name="expression">The equation; it holds the reduced equation on return.</param>
        /// <returns>False when the equation cannot be evaluated; the expression is then unchanged.</returns>
        public static bool EvaluateExpression(ref string expression)
        {
            string reduced = Reduce(expression);
            if (reduced == null)
            {
                return false;
            }
            expression = reduced;
            return true;
        }

        /// <summary>
        /// Gets the format that shows a result: scientific notation for very large or very small
        /// values, otherwise up to six decimal places.
        /// </summary>
        public static string GetFormatString(double value)
        {
            double magnitude = Math.Abs(value);
            return (magnitude != 0 && (magnitude >= 1E6 || magnitude < 1E-3)) ? "0.#####E+0" : "0.######";
        }

        private static void Define(string name, string description, Func<double[], double> evaluate, params string[] arguments)
        {
            if (arguments.Length == 0)
            {
                arguments = new[] { "x" };
            }
            string argumentPattern = @"\s*(" + Number + @")\s*";
            string regEx = @"\b" + name + @"\(" + string.Join(",", arguments.Select(a => argumentPattern)) + @"\)";
            AvailableFunctions.Add(new MathsFunctionDefinition(name, name + "(" + string.Join(",", arguments) + ")", description, regEx, @"\b" + name + @"\("));
            Evaluators.Add(name, evaluate);
        }

        private static string Reduce(string expression)
        {
            Match match = Pi.Match(expression);
            if (match.Success)
            {
                return Replace(expression, match, Math.PI);
            }

            // The leftmost function whose arguments are all numbers.
            Match call = null;
            MathsFunctionDefinition function = null;
            foreach (MathsFunctionDefinition definition in AvailableFunctions)
            {
                match = Regex.Match(expression, definition.RegEx, RegexOptions.IgnoreCase);
                if (match.Success && (call == null || match.Index < call.Index))
                {
                    call = match;
                    function = definition;
                }
            }
            if (call != null)
            {
                double[] values = call.Groups.Cast<Group>().Skip(1).Select(g => ParseNumber(g.Value)).ToArray();
                return Replace(expression, call, Evaluators[function.Name](values));
            }

            match = BracketedNumber.Match(expression);
            if (match.Success)
            {
                return expression.Remove(match.Index, match.Length).Insert(match.Index, match.Groups[1].Value);
            }

            if (expression.IndexOf('(') == -1)
            {
                return (expression.IndexOf(')') == -1 && expression.IndexOf(',') == -1) ? ReduceArithmetic(expression) : null;
            }

            // Inside the innermost bracket, the first argument that is not yet a number takes one
            // step. If all are numbers the bracket belongs to no function it fits, so it is an error.
            match = InnermostBrackets.Match(expression);
            if (!match.Success)
            {
                return null;
            }
            string[] arguments = match.Groups[1].Value.Split(',');
            for (int i = 0; i < arguments.Length; i++)
            {
                if (!NumberOnly.IsMatch(arguments[i]))
                {
                    arguments[i] = ReduceArithmetic(arguments[i]);
                    if (arguments[i] == null)
                    {
                        return null;
                    }
                    Group content = match.Groups[1];
                    return expression.Remove(content.Index, content.Length).Insert(content.Index, string.Join(",", arguments));
                }
            }
            return null;
        }

        /// <summary>
        /// Works out one operator of a text of numbers and + - * /: the first * or /, else the
        /// first + or -. A lone number with several signs is written with one.
        /// </summary>
        private static string ReduceArithmetic(string text)
        {
            List<Match> operands = new List<Match>();
            List<char> operators = new List<char>();
            Match operand = Operand.Match(text, 0);
            while (operand.Success)
            {
                operands.Add(operand);
                Match op = Operator.Match(text, operand.Index + operand.Length);
                if (!op.Success)
                {
                    break;
                }
                operators.Add(op.Groups[1].Value[0]);
                operand = Operand.Match(text, op.Index + op.Length);
            }
            if (operands.Count != operators.Count + 1 || text.Substring(operands.Last().Index + operands.Last().Length).Trim().Length > 0)
            {
                return null;
            }
            if (operators.Count == 0)
            {
                return NumberOnly.IsMatch(text) ? null : FormatNumber(ParseNumber(operands[0].Groups[1].Value));
            }

            int k = operators.FindIndex(o => o == '*' || o == '/');
            if (k == -1)
            {
                k = 0;
            }
            double left = ParseNumber(operands[k].Groups[1].Value);
            double right = ParseNumber(operands[k + 1].Groups[1].Value);
            double result;
            switch (operators[k])
            {
                case '*':
                    result = left * right;
                    break;
                case '/':
                    result = left / right;
                    break;
                case '+':
                    result = left + right;
                    break;
                default:
                    result = left - right;
                    break;
            }
            int start = operands[k].Groups[1].Index;
            int end = operands[k + 1].Index + operands[k + 1].Length;
            string value = FormatNumber(result);
            return value == null ? null : text.Remove(start, end - start).Insert(start, value);
        }

        /// <summary>
        /// Reads a number with any run of leading signs.
        /// </summary>
        private static double ParseNumber(string text)
        {
            string digits = text.TrimStart('-', '+');
            double value = double.Parse(digits, NumberStyles.Float, CultureInfo.InvariantCulture);
            int minusSigns = text.Substring(0, text.Length - digits.Length).Count(c => c == '-');
            return minusSigns % 2 == 1 ? -value : value;
        }

        /// <summary>
        /// Writes a number so that it reads back exactly; null when it is not a finite number.
        /// </summary>
        private static string FormatNumber(double value)
        {
            return double.IsNaN(value) || double.IsInfinity(value) ? null : value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static string Replace(string expression, Match match, double value)
        {
            string text = FormatNumber(value);
            return text == null ? null : expression.Remove(match.Index, match.Length).Insert(match.Index, text);
        }
    }
}
