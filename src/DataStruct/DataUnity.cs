/*
 * Moves the union payload to and from stringVal around serialization, because value itself is
 * stored by neither Unity nor Json. Before serialization the scalar kinds write their payload into
 * stringVal. After deserialization that text is parsed back into value and stringVal is cleared.
 * The same pair of methods is hooked to Unity's callbacks and to the System.Runtime.Serialization
 * attributes.
 */
using System;
using UnityEngine;

namespace Utility.DataStruct {
    public partial struct Data : ISerializationCallbackReceiver {
        /// <summary>
        /// String and array kinds already keep their payload in stringVal, so no case touches them.
        /// Numbers use the invariant culture, so 1.5 is written as "1.5" on any locale. stringVal
        /// stays filled afterwards, which is harmless because Equals and GetHashCode read it only
        /// for String and array kinds.
        /// </summary>
        private void WriteDataToString() {
            switch (dataType) {
                case Types.Null:
                    stringVal = null;
                    break;
                case Types.Number:
                    stringVal = value.v_double.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case Types.Enum:
                    stringVal = value.v_double.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case Types.Bool:
                    stringVal = value.v_bool.ToString();
                    break;
                case Types.Guid:
                    stringVal = value.v_guid.ToString();
                    break;
                case Types.IntTuple4:
                    stringVal = value.v_int4.ToString();
                    break;
                case Types.FloatTuple4:
                    stringVal = value.v_float4.ToString();
                    break;
                case Types.ByteTuple16:
                    stringVal = value.v_byte16.ToString();
                    break;
            }
        }

        /// <summary>
        /// Parses stringVal back into value for the scalar kinds and then clears it. Failed number,
        /// enum, bool and Guid parses fall back to 0, false or the empty Guid rather than throwing,
        /// and AllowThousands lets "1,000" read as 1000.
        /// </summary>
        private void ReadDataFromString() {
            switch (dataType) {
                case Types.Null:
                    stringVal = null;
                    break;
                case Types.Number:
                    value.v_double = double.TryParse(stringVal,
                                         System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                                         System.Globalization.CultureInfo.InvariantCulture, out double number) ?
                        number : 0;
                    stringVal = null;
                    break;
                case Types.Enum:
                    value.v_double = double.TryParse(stringVal,
                                         System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                                         System.Globalization.CultureInfo.InvariantCulture, out double enumCode) ?
                        enumCode : 0;
                    stringVal = null;
                    break;
                case Types.Bool:
                    value.v_bool = bool.TryParse(stringVal, out bool boolVal) ? boolVal : false;
                    stringVal = null;
                    break;
                case Types.Guid:
                    value.v_guid = Guid.TryParse(stringVal, out var guid) ?
                        guid : default;
                    stringVal = null;
                    break;
                // The tuple kinds call their own Parse, without the fallback used in the cases
                // above.
                case Types.IntTuple4:
                    value.v_int4 = IntTuple4.Parse(stringVal);
                    stringVal = null;
                    break;
                case Types.FloatTuple4:
                    value.v_float4 = FloatTuple4.Parse(stringVal);
                    stringVal = null;
                    break;
                case Types.ByteTuple16:
                    value.v_byte16 = ByteTuple16.Parse(stringVal);
                    stringVal = null;
                    break;
            }
        }

        /// <summary>
        /// Unity calls these around its own serialization of the SerializeField members.
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize() => WriteDataToString();

        void ISerializationCallbackReceiver.OnAfterDeserialize() => ReadDataFromString();

        /// <summary>
        /// Serializers that honor the System.Runtime.Serialization callback attributes run the same
        /// conversion.
        /// </summary>
        [System.Runtime.Serialization.OnSerializing]
        private void OnSerializing(System.Runtime.Serialization.StreamingContext context) => WriteDataToString();

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context) => ReadDataFromString();
    }
}
