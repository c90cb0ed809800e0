/*
 * Two TextMeshPro input validators that decide, one typed character at a time, what is added to
 * the field's text and where the caret goes. Both accept only the digits 0 to 9 and return (char)0
 * for anything else. The phone validator picks its output from the current text length, so it
 * inserts the brackets, space and hyphen itself.
 */
using System;
using UnityEngine;

namespace TMPro
{
    // Example validation script to check for numbers between 0 and 9
    [Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        //Custom Text Input Validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Check for valid characters and if within the desired range.
            if (ch >= '0' && ch <= '9')
            {
                // An accepted digit is added to the text and moves the caret one place.
                text += ch;
                // The digit is appended at the end whatever pos was, so pos only matches the end
                // if it started there.
                pos += 1;
                return ch;
            }

            // Any other character leaves text and pos unchanged.
            return (char)0;
        }
    }

    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        //Custom Text Input Validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");

            // Check for valid characters and if within the desired range.
            if (ch < '0' || ch > '9')
                return (char)0;

            // The loop runs from 0 up to the current length, and only the case equal to that
            // length appends; earlier cases just set pos, so pos ends at the last case reached. On
            // the usual typing path pos equals the new length: empty text becomes "(" plus the
            // digit with pos 2, length 3 gains the digit and ") " with pos 6, and length 8 gains
            // the digit and "-" with pos 10.
            var count = text.Length;
            for (var i = 0; i < count + 1; i++)
            {
                switch (i)
                {
                    case 0:
                        // (3    
                        if (i == count)
                            text = "(" + ch;
                        pos = 2;
                        break;
                    case 1:
                        // (31   
                        if (i == count)
                            text += ch;
                        pos = 2;
                        break;
                    case 2:
                        // (313  
                        if (i == count)
                            text += ch;
                        pos = 3;
                        break;
                    case 3:
                        // (313) 
                        if (i == count)
                            text += ch + ") ";
                        pos = 6;
                        break;
                    // Lengths 4, 5 and 9 are not produced by the usual path, so these cases add
                    // the missing separator before the digit, turning "(123" plus 4 into "(123)
                    // 4".
                    case 4:
                        // (313) 2
                        if (i == count)
                            text += ") " + ch;
                        pos = 7;
                        break;
                    case 5:
                        // (313) 22
                        if (i == count)
                            text += " " + ch;
                        pos = 7;
                        break;
                    case 6:   
                        // (313) 222
                        if (i == count)
                            text += ch;
                        pos = 7;
                        break;
                    case 7:   
                        // (313) 2222
                        if (i == count)
                            text += ch;
                        pos = 8;
                        break;
                    case 8:  
                        // (313) 2222-
                        if (i == count)
                            text += ch + "-";
                        pos = 10;
                        break;
                    case 9:
                        // (313) 2222-2
                        if (i == count)
                            text += "-" + ch;
                        pos = 11;
                        break;
                    case 10:
                        // (313) 2222-22
                        if (i == count)
                            text += ch;
                        pos = 11;
                        break;
                    case 11: 
                        // (313) 2222-222
                        if (i == count)
                            text += ch;
                        pos = 12;
                        break;
                    case 12: 
                        // (313) 2222-2222
                        if (i == count)
                            text += ch;
                        pos = 13;
                        break;
                    case 13:
                        // (313) 2222-2222 
                        if (i == count)
                            text += ch;
                        pos = 14;
                        break;
                }
            }
            // Once text has 14 or more characters no case appends, so text is unchanged and pos
            // ends at 14 from case 13, yet the digit is still returned.
            return ch;
        }
    }
}
