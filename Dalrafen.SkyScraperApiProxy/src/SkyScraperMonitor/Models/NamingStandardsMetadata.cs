/*
 * Describes a file naming standard as a delimiter plus an ordered list of typed fields, and uses
 * it both to check an existing filename and to build a new one from attribute values. DoesConform
 * splits a name on the delimiter and tests the parts in order through NamingStandardField.IsMatch,
 * which picks a check from the field's type string and its optional length bounds.
 * CanFullyGenerate and GenerateFilename share one rule for each field: use the attribute value,
 * else the default, else the field must be optional. Both paths need definition and its fields
 * list to be non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dalrafen.SkyScraperMonitor.Models
{
    public class NamingStandardsMetadata
    {
        public string id { get; set; }
        public string name { get; set; }
        public NamingStandardDefinition definition { get; set; }

        /// <summary>
        /// Walks the parts with a separate field index that only moves forward when a part matches.
        /// For example, with delimiter "-" and fields Project (ARRAY, options "ABC"), Number
        /// (NUMERIC, length 3..4), the name "ABC-0012" matches Project and then Number, so the
        /// result is true.
        /// </summary>
        public bool DoesConform(string filename)
        {
            bool refuseFlag = true;
            var parts = filename.Split(new string[] { definition.delimiter }, StringSplitOptions.None);

            // go through all parts of filenames
            int fieldIdx = 0;
            for (int i = 0; i < parts.Length; i++)
            {
                var namePart = parts[i];

                // Parts left over after the last field has been matched are not checked, so extra
                // trailing segments never cause a refusal.
                if (fieldIdx < this.definition.fields.Count)
                {
                    var field = definition.fields[fieldIdx]; // this has the required settings for the field

                    bool partMatches = field.IsMatch(namePart);

                    // When a part fails an optional field, the index stays put and the next part
                    // is tested against that same field. So with an optional field first,
                    // "XYZ-..." drops "XYZ" and goes on rather than refusing.
                    if (!partMatches && !field.optional)
                    {
                        refuseFlag = false;
                        break; // quit we won't find the optional part
                    }
                    else if (partMatches)
                    {
                        fieldIdx++;
                    }
                }
            }

            // True means the name conforms. False comes only from a part failing a required field;
            // required fields that were never reached because parts ran out do not cause false.
            return refuseFlag;

        }

        /// <summary>
        /// Uses exactly the condition that makes GenerateFilename throw, so true here guarantees
        /// that call will not throw for a missing field. Attribute values are not checked against
        /// the field types.
        /// </summary>
        public bool CanFullyGenerate(Dictionary<string, string> attributes)
        {
            foreach (var field in this.definition.fields)
            {
                if (!attributes.ContainsKey(field.name) && !field.optional && string.IsNullOrEmpty(field.defaultValue))
                {
                    // Cannot generate
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fields are emitted in definition order. For example, fields Project (required), Zone
        /// (optional), Number (required, default "0001"), with delimiter "-" and attributes
        /// {Project: "ABC"}, give "ABC-0001".
        /// </summary>
        public string GenerateFilename(Dictionary<string, string> attributes)
        {
            List<string> parts = new List<string>();

            foreach (var field in this.definition.fields)
            {
                bool addedField = false;
                if (attributes.ContainsKey(field.name))
                {
                    // A supplied attribute wins over the default even when its value is an empty
                    // string, which then yields an empty segment between delimiters.
                    parts.Add(attributes[field.name]);
                    addedField = true;
                }
                else if (!string.IsNullOrEmpty(field.defaultValue))
                {
                    parts.Add(field.defaultValue);
                    addedField = true;
                }

                if (!addedField && !field.optional)
                {
                    throw new System.ApplicationException("Cannot generate filename, missing required field: " + field.name);
                }
            }




            // An optional field with neither a value nor a default adds no part, so it leaves no
            // empty slot or doubled delimiter.
            return string.Join(definition.delimiter, parts);
        }

        public override string ToString()
        {
            return this.name;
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
        /// <summary>
        /// Static, so one instance is shared by every field. This one succeeds if any ASCII digit
        /// appears anywhere in the text.
        /// </summary>
        private static Regex _HasNumericText = new Regex(@"[0-9]+");
        /// <summary>
        /// Accepts only digits and the characters , + - % . _ with at least one character. "12.5%"
        /// passes, "" fails, and "-" alone passes because no digit is required.
        /// </summary>
        private static Regex _OnlyNumeric = new Regex(@"^[0-9,+\-%._]+$");

        public int attributeId { get; set; }
        public string name { get; set; }
        public bool optional { get; set; }
        public string description { get; set; }
        public string type { get; set; }
        public string defaultValue { get; set; }
        public List<AttributeOption> options { get; set; }
        public int? minLength { get; set; }
        public int? maxLength { get; set; }

        /// <summary>
        /// The type string is compared case-sensitively; any other value, including null, falls
        /// through and returns false.
        /// </summary>
        public bool IsMatch(string namePart)
        {
            bool valid = false;
            switch (this.type)
            {
                case "ALPHANUMERIC":
                    valid = isAlphaNumeric(namePart);
                    break;
                case "NONNUMERIC_TEXT":
                    valid = isNonNumericText(namePart);
                    break;
                case "NUMERIC":
                    valid = isNumeric(namePart);
                    break;
                case "ARRAY":
                    valid = isArrayMatch(namePart);
                    break;
            }

            return valid;
        }

        /// <summary>
        /// Places no limit on which characters appear; only the optional length bounds are applied.
        /// </summary>
        private bool isAlphaNumeric(string namePart)
        {
            if (this.minLength.HasValue || this.maxLength.HasValue)
            {
                return isLengthOK(namePart);
            }

            return true;
        }

        /// <summary>
        /// Needs an exact, case-sensitive match with one option's value; a null options list always
        /// fails.
        /// </summary>
        private bool isArrayMatch(string namePart)
        {
            bool isValid = false;

            if (this.options != null)
            {
                isValid = this.options.FirstOrDefault(o => o.value == namePart) != null;
            }

            return isValid;
        }

        private bool isNumeric(string namePart)
        {
            bool valid = _OnlyNumeric.IsMatch(namePart);
            if (valid)
            {
                if (this.minLength.HasValue || this.maxLength.HasValue)
                {
                    return isLengthOK(namePart);
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Any ASCII digit fails the part before its length is looked at.
        /// </summary>
        private bool isNonNumericText(string namePart)
        {

            bool containsNumbers = _HasNumericText.IsMatch(namePart);
            if (containsNumbers)
            {
                return false;
            }
            if (this.minLength.HasValue || this.maxLength.HasValue)
            {
                return isLengthOK(namePart);
            }
            return true;
        }

        /// <summary>
        /// Both bounds are inclusive. With minLength 2 and maxLength 4, "AB" and "ABCD" pass, while
        /// "A" and "ABCDE" fail.
        /// </summary>
        private bool isLengthOK(string namePart)
        {
            if (this.minLength.HasValue || this.maxLength.HasValue)
            {
                if (this.minLength.HasValue)
                {
                    if (namePart.Length < this.minLength.Value)
                    {
                        return false;
                    }
                }

                if (this.maxLength.HasValue)
                {
                    if (namePart.Length > this.maxLength.Value)
                    {
                        return false;
                    }
                }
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
