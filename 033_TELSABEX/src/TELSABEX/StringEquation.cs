/*
 * Turns the expression text into a tree of closures once, in the constructor, and Evaluate just
 * runs the root closure. The Parse methods form a recursive descent that shares the m_pos cursor,
 * from loosest to tightest binding: sums, products, unary signs with ^, then numbers, names and
 * parentheses. Variables are looked up in m_vars only when a closure runs, not while parsing, so
 * SetUserVariable may be called before or after construction and between evaluations. The text is
 * lower-cased first, so "SIN(X)" and "sin(x)" parse alike.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TELSABEX
{
    /// <summary>
    /// An arithmetic expression read from text, such as "cos(x)*sin(y)", evaluated with the
    /// values given to its one-letter variables. It knows + - * / ^, parentheses, the constants pi
    /// and e, and the functions sin, cos, tan, asin, acos, atan, sqrt, abs, exp, log (natural),
    /// floor and ceil. A variable that was never set counts as 0.
    /// </summary>
    internal class StringEquation
    {
        /// <summary>
        /// Thrown only while parsing. Evaluating never throws it, since double arithmetic gives
        /// Infinity or NaN, for example for 1/0 or sqrt(-1).
        /// </summary>
        public class InvalidEquationException : Exception
        {
            public InvalidEquationException(string message)
                : base(message)
            {
            }
        }

        /// <summary>
        /// Every entry takes one argument, so a function call always has exactly one expression
        /// between its parentheses.
        /// </summary>
        private static readonly Dictionary<string, Func<double, double>> s_functions = new Dictionary<string, Func<double, double>>
        {
            { "sin", Math.Sin }, { "cos", Math.Cos }, { "tan", Math.Tan },
            { "asin", Math.Asin }, { "acos", Math.Acos }, { "atan", Math.Atan },
            { "sqrt", Math.Sqrt }, { "abs", Math.Abs }, { "exp", Math.Exp },
            { "log", Math.Log }, { "floor", Math.Floor }, { "ceil", Math.Ceiling },
        };

        /// <summary>
        /// Keys are lower-case letters, matching the lower-cased text.
        /// </summary>
        private readonly Dictionary<char, double> m_vars = new Dictionary<char, double>();
        private readonly string m_text;
        /// <summary>
        /// Read position in m_text, moved forward by every Parse, Accept and SkipSpaces call; it is
        /// only used during construction.
        /// </summary>
        private int m_pos;
        private readonly Func<double> m_root;

        /// <summary>
        /// Throws InvalidEquationException where the text is not a whole expression.
        /// </summary>
        public StringEquation(string equation)
        {
            // Null becomes empty, and an empty expression then fails in ParsePrimary with
            // "Expected a value at position 0.".
            m_text = (equation ?? string.Empty).ToLowerInvariant();
            m_root = ParseSum();
            SkipSpaces();
            // Catches text left over after a complete expression: in "2 3", parsing stops before
            // the '3', so this throws "Unexpected '3' at position 2.".
            if (m_pos != m_text.Length)
                throw new InvalidEquationException("Unexpected '" + m_text[m_pos] + "' at position " + m_pos + ".");
        }

        public void SetUserVariable(char name, double value)
        {
            // Lower-cased so that 'X' and 'x' set the variable that the lower-cased text reads.
            m_vars[char.ToLowerInvariant(name)] = value;
        }

        public double Evaluate()
        {
            return m_root();
        }

        private Func<double> ParseSum()
        {
            Func<double> left = ParseProduct();
            while (true)
            {
                // The copy l matters: each lambda must capture the tree built so far, not the
                // variable left, which is reassigned right after and would make the closure call
                // itself forever. Looping this way makes the operators left-associative, so 8-3-2
                // gives (8-3)-2 = 3.
                Func<double> l = left, right;
                if (Accept('+')) { right = ParseProduct(); left = () => l() + right(); }
                else if (Accept('-')) { right = ParseProduct(); left = () => l() - right(); }
                else return left;
            }
        }

        private Func<double> ParseProduct()
        {
            Func<double> left = ParseUnary();
            while (true)
            {
                Func<double> l = left, right;
                if (Accept('*')) { right = ParseUnary(); left = () => l() * right(); }
                else if (Accept('/')) { right = ParseUnary(); left = () => l() / right(); }
                else return left;
            }
        }

        private Func<double> ParseUnary()
        {
            // Signs nest through the recursion, so --2 is 2.
            if (Accept('-'))
            {
                Func<double> operand = ParseUnary();
                return () => -operand();
            }
            // A leading plus is accepted and ignored.
            Accept('+');
            Func<double> value = ParsePrimary();
            // The exponent is parsed through ParseUnary, so it may carry its own sign or ^: 2^-1
            // is 0.5 and 2^3^2 is 2^9 = 512.
            if (Accept('^'))
            {
                // right-associative, and binds tighter than a leading minus: -2^2 is -4
                Func<double> exponent = ParseUnary();
                return () => Math.Pow(value(), exponent());
            }
            return value;
        }

        private Func<double> ParsePrimary()
        {
            SkipSpaces();
            if (Accept('('))
            {
                // A parenthesised part restarts at the loosest level, so (1+2)*3 is 9.
                Func<double> inner = ParseSum();
                Expect(')');
                return inner;
            }

            int start = m_pos;
            // Digits and dots are taken greedily as one token, so "1.2.3" fails TryParse with "Bad
            // number". There is no exponent notation: in "1e3" the number ends at 'e', and the
            // construction check then rejects the rest.
            if (m_pos < m_text.Length && (char.IsDigit(m_text[m_pos]) || m_text[m_pos] == '.'))
            {
                while (m_pos < m_text.Length && (char.IsDigit(m_text[m_pos]) || m_text[m_pos] == '.'))
                    m_pos++;
                double number;
                if (!double.TryParse(m_text.Substring(start, m_pos - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                    throw new InvalidEquationException("Bad number at position " + start + ".");
                return () => number;
            }

            // Adjacent letters form one name, so "xy" is an unknown name rather than x times y;
            // products need '*'.
            while (m_pos < m_text.Length && char.IsLetter(m_text[m_pos]))
                m_pos++;
            string name = m_text.Substring(start, m_pos - start);
            Func<double, double> function;
            // Function names are tried first and must be followed by '(', so "sin x" throws
            // "Expected '('". Spaces before the parenthesis are allowed.
            if (s_functions.TryGetValue(name, out function))
            {
                Expect('(');
                Func<double> argument = ParseSum();
                Expect(')');
                return () => function(argument());
            }
            if (name == "pi")
                return () => Math.PI;
            // Since "e" matches here before the one-letter test below, "e" always reads as the
            // constant and never as a variable.
            if (name == "e")
                return () => Math.E;
            if (name.Length == 1)
            {
                char variable = name[0];
                // The variable is read from m_vars each time the closure runs, and is 0 if it was
                // never set.
                return () => { double value; return m_vars.TryGetValue(variable, out value) ? value : 0.0; };
            }
            // An empty name means nothing usable stood here, as at the end of "2+" or before a
            // stray ')'.
            throw new InvalidEquationException(name.Length == 0
                ? "Expected a value at position " + start + "."
                : "Unknown name '" + name + "'.");
        }

        private bool Accept(char c)
        {
            // Skipping spaces before every test is what allows whitespace between any two tokens.
            SkipSpaces();
            if (m_pos < m_text.Length && m_text[m_pos] == c)
            {
                m_pos++;
                return true;
            }
            return false;
        }

        private void Expect(char c)
        {
            if (!Accept(c))
                throw new InvalidEquationException("Expected '" + c + "' at position " + m_pos + ".");
        }

        private void SkipSpaces()
        {
            while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
                m_pos++;
        }
    }
}
