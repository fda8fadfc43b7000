/*
 * Describes a file naming standard and checks or builds file names against it. A
 * NamingStandardsMetadata holds a definition with a delimiter and an ordered list of fields.
 * DoesConform splits a name on the delimiter and walks the parts against the fields; each field's
 * IsMatch decides by its type, its length limits and its option list. CanFullyGenerate and
 * GenerateFilename work the other way, filling fields from an attribute dictionary or field
 * defaults and joining them with the delimiter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TaskActions.Models
{
    public class NamingStandardsMetadata
    {
        public string id { get; set; }
        public string name { get; set; }

        public NamingStandardDefinition definition { get; set; }



        /// <summary>
        /// Checks to see whether or not the given file name conforms to the metadata
        /// </summary>
        public bool DoesConform(string filename)
        {
            // A matching part advances to the next field; a non-matching part facing an optional
            // field is skipped without advancing; a non-match against a required field fails. For
            // example, with delimiter "-", fields [NUMERIC required, ARRAY optional] and the name
            // "12-X-Y" where X and Y are not options, the result is true. Parts left after every
            // field is used, and required fields never reached, do not cause a failure.
            bool doesConform = true;

            string[] fileParts = filename.Split(new string[] { definition.delimiter }, StringSplitOptions.None);

            int fileFieldIndex = 0;
            for (int i = 0; i < fileParts.Length; i++)
            {
                string namePart = fileParts[i];

                if (fileFieldIndex < definition.fields.Count)
                {
                    // Get the next field
                    NamingStandardField nextField = definition.fields[fileFieldIndex];

                    // is the file part a match for the next name part?
                    bool isMatch = nextField.IsMatch(namePart);

                    // Is not a match and in not optional? If this fails, the file name is illegal!
                    if (!isMatch && !nextField.optional)
                    {
                        doesConform = false;
                        break;
                    }
                    else if (isMatch)
                    {
                        fileFieldIndex++;
                    }
                }
            }

            return doesConform;
        }


        /// <summary>
        /// True when every required field without a default has an attribute keyed by its name.
        /// Optional fields never block generation. This is the same condition under which
        /// GenerateFilename would throw.
        /// </summary>
        public bool CanFullyGenerate(Dictionary<string, string> attributes)
        {
            foreach (var definitionField in definition.fields)
                if (!attributes.ContainsKey(definitionField.name) && !definitionField.optional && string.IsNullOrEmpty(definitionField.defaultValue))
                    return false;

            return true;
        }

        /// <summary>
        /// Uses the attribute value first, then the default. An optional field with neither is left
        /// out entirely, so no empty slot is joined. For example, delimiter "_" and fields A, B
        /// (optional), C, with A="X" and C defaulting to "Z", give "X_Z". Values are joined as
        /// given, without IsMatch.
        /// </summary>
        public string GenerateFilename(Dictionary<string, string> attributes)
        {
            List<string> nameParts = new List<string>();

            foreach (var definitionField in definition.fields)
            {
                bool fillValueSet = false;

                if (attributes.ContainsKey(definitionField.name))
                {
                    nameParts.Add(attributes[definitionField.name]);
                    fillValueSet = true;
                }
                else if (!string.IsNullOrEmpty(definitionField.defaultValue))
                {
                    nameParts.Add(definitionField.defaultValue);
                    fillValueSet = true;
                }

                if (!fillValueSet && !definitionField.optional)
                    throw new ApplicationException("Cannot generate filename, missing required field: " + definitionField.name);
            }

            return string.Join(definition.delimiter, nameParts);
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class NamingStandardDefinition
    {
        public string delimiter { get; set; }
        public List<NamingStandardField> fields { get; set; }
        public List<RelatedAttribute> metadata { get; set; }
    }

    public class NamingStandardField
    {
        public int attributeId { get; set; }
        public string name { get; set; }
        public bool optional { get; set; }
        public string description { get; set; }
        public string type { get; set; }
        public string defaultValue { get; set; }
        public List<AttributeOption> options { get; set; }
        public int? minLength { get; set; }
        public int? maxLength { get; set; }

        #region Naming Standards Regular Expressions
        /// <summary>
        /// Finds any digit anywhere in the string; used to reject NONNUMERIC_TEXT parts.
        /// </summary>
        static Regex _HasNumericText = new Regex(@"[0-9]+");

        /// <summary>
        /// Whole-string match over digits and the characters , + - % . _, so "1.5%" passes and an
        /// empty string fails.
        /// </summary>
        static Regex _OnlyNumeric = new Regex(@"^[0-9,+\-%._]+$");
        #endregion

        /// <summary>
        /// A null or unrecognised type never matches, so such a field can only be passed over if it
        /// is optional.
        /// </summary>
        public bool IsMatch(string namePart)
        {
            switch (type)
            {
                case "ALPHANUMERIC":
                    return isAlphaNumeric(namePart);
                case "NONNUMERIC_TEXT":
                    return isNonNumericText(namePart);
                case "NUMERIC":
                    return isNumeric(namePart);
                case "ARRAY":
                    return isArrayMatch(namePart);
            }
            return false;
        }

        private bool isAlphaNumeric(string namePart)
        {
            if (minLength.HasValue || maxLength.HasValue)
                return isLengthOK(namePart);
            return true;
        }

        private bool isArrayMatch(string namePart)
        {
            bool isMatch = false;
            // With no options list, an ARRAY field matches nothing. The comparison is exact and
            // case-sensitive.
            if (options != null)
                isMatch = options.FirstOrDefault(o => o.value == namePart) != null;
            return isMatch;
        }

        private bool isNumeric(string namePart)
        {
            if (_OnlyNumeric.IsMatch(namePart))
            {
                if (minLength.HasValue || maxLength.HasValue)
                    return isLengthOK(namePart);

                return true;
            }
            return false;

        }

        private bool isNonNumericText(string namePart)
        {
            if (_HasNumericText.IsMatch(namePart))
                return false;

            if (minLength.HasValue || maxLength.HasValue)
                return isLengthOK(namePart);

            return true;

        }

        /// <summary>
        /// Bounds are inclusive: with minLength 2 and maxLength 4, "ab" and "abcd" pass, while "a"
        /// and "abcde" fail.
        /// </summary>
        private bool isLengthOK(string namePart)
        {
            if (minLength.HasValue || maxLength.HasValue)
            {
                if (minLength.HasValue)
                    if (namePart.Length < minLength)
                        return false;

                if (maxLength.HasValue)
                    if (namePart.Length > maxLength)
                        return false;
            }

            return true;
        }
    }


    public class AttributeOption
    {
        public string value { get; set; }
        public string description { get; set; }
    }

    public class RelatedAttribute
    {
        public int attributeId { get; set; }
        public string name { get; set; }
        public bool optional { get; set; }

        public int? minLength { get; set; }
        public int? maxLength { get; set; }
        public string defaultValue { get; set; }
        public string description { get; set; }
        public string type { get; set; }
        public List<AttributeOption> options { get; set; }
    }
}
