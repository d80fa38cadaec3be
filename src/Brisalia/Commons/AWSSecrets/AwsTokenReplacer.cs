/*
 * Finds placeholders of the form "$aws:key%property$" in a string and splices replacement text
 * into their places. ListAwsTokens records each placeholder's key, property and span as a Token.
 * The caller then fills in SecretValue on each Token, and ApplySecretValues rebuilds the string
 * from the original text and those values, so both calls need the same string and the same
 * ascending token list.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Text;


namespace Brisalia.Commons.AWSSecrets
{
    public static class AwsTokenReplacer
    {
        public class Token
        {
            public String Key;
            public String SecretProperty;
            public String SecretValue;
            public int StartIndex;
            public int EndIndex;


        }

        /// <summary>
        /// The key argument only labels exception messages; a string without "$aws:" yields an
        /// empty list.
        /// </summary>
        public static List<Token> ListAwsTokens(string property, String key = null)
        {

            List<Token> result = new List<Token>();

            int startIndex = 0;
            do
            {
                int index = property.IndexOf("$aws:", startIndex, StringComparison.OrdinalIgnoreCase);
                if (index < 0)
                {
                    break;
                }
                index += "$aws:".Length;
                int percentSignIndex = property.IndexOf('%', index);
                if (percentSignIndex < 0)
                {
                    throw new ArgumentException(key + " = $" + property + " -> unbalanced $aws:property%key$ specifier");
                }
                int keyLength = percentSignIndex - index;
                if (keyLength <= 0)
                {
                    throw new ArgumentException(key + " = $" + property + " -> invalid $aws:property%key$ specifier");
                }
                int keyIndex = percentSignIndex + 1;
                int dollarSignIndex = property.IndexOf('$', keyIndex);
                if (dollarSignIndex < 0)
                {
                    throw new ArgumentException(key + " = $" + property + " -> invalid $aws:property%key$ specifier");
                }

                String awsKey = property.Substring(index, keyLength);
                String awsProperty = property.Substring(keyIndex, dollarSignIndex - keyIndex);


                // For "a$aws:db%pw$b" this gives Key "db", SecretProperty "pw", StartIndex 1 (the
                // opening dollar) and EndIndex 11 (the closing dollar), both inclusive.
                result.Add(new Token() { Key = awsKey, SecretProperty = awsProperty, StartIndex = index - "$aws:".Length, EndIndex = dollarSignIndex });

                // Scanning resumes after the closing dollar, so tokens never overlap and come out
                // in ascending order.
                startIndex = dollarSignIndex + 1;

            } while (startIndex < property.Length);

            return result;
        }

        public static String ApplySecretValues(String value, List<Token> tokens)
        {

            StringBuilder result = new StringBuilder(value.Length + 1000);

            int index = 0;

            foreach (Token token in tokens)
            {

                // Copies the text between the previous placeholder and this one; with the example
                // token, "a" is copied, then the secret, and index moves to 12 so "b" is appended
                // after the loop.
                result.Append(value.Substring(index, (token.StartIndex) - index));
                result.Append(token.SecretValue);
                index = token.EndIndex + 1;
            }

            if (index < value.Length)
            {
                result.Append(value.Substring(index));
            }


            return result.ToString();
        }


    }
}
