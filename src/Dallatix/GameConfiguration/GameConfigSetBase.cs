using UnityEngine;
using System.Reflection;
using System.Collections.Generic;
namespace Dallatix.GameConfiguration
{
    /// <summary>
    /// GameConfigSet Base data
    /// </summary>
    [System.Serializable]
    public abstract class GameConfigSetBase
    {
        public string gameConfigSetName = null;
        public string baseURL = null;
        public string plLogURL = null;
        public GameConfigEnum.AnalyticsType analyticsType;
        
        public GameConfigEnum.AndroidAppPlatform androidAppPlatform;
        public string hockeyAppIdAndroid = null;
        public string hockeyAppSecretAndroid = null;
        
        public string hockeyAppIdIOS = null;
        public string hockeyAppSecretIOS = null;

        /// <summary>
        /// populate variable which is need search on Game Config Search
        /// </summary>
        public Dictionary<string, GameConfigBaseEnum.GameConfigType> GetGameConfigSearchKeys()
        {
            Dictionary<string, GameConfigBaseEnum.GameConfigType> dicKeys =
                new Dictionary<string, GameConfigBaseEnum.GameConfigType>();

            FieldInfo[] flds = GetType().GetFields();

            foreach (FieldInfo fld in flds)
            {
                if (fld.Name == "gameConfigSetName")
                {
                    dicKeys.Add(fld.Name, GameConfigBaseEnum.GameConfigType.GameConfigSetName);
                }
                else if (fld.FieldType == typeof(string))
                {
                    if (fld.Name.Contains("_CustomString"))
                    {
                        string searchingName = fld.Name.Replace("_CustomString", string.Empty);
                        dicKeys.Add(searchingName, GameConfigBaseEnum.GameConfigType.CustomString);
                    }
                    else
                    {
                        dicKeys.Add(fld.Name, GameConfigBaseEnum.GameConfigType.String);
                    }
                }
                else if (fld.FieldType.IsEnum)
                {
                    dicKeys.Add(fld.Name, GameConfigBaseEnum.GameConfigType.Enum);
                }
            }
            return dicKeys;
        }

        /// <summary>
        /// Get Field's value, Supported - std types, Enum types, Custom Setting (std type which need inspector's custom setting)
        /// </summary>
        ///<param name="fieldName"> target field name</param>
        ///<param name="gameConfigType"> target type</param>  
        public object GetFieldValue(string fieldName, GameConfigBaseEnum.GameConfigType gameConfigType)
        {
            string realFieldName = fieldName;
            if (gameConfigType == GameConfigBaseEnum.GameConfigType.CustomString)
            {
                realFieldName += "_CustomString";
            }
            FieldInfo fieldInfo = GetType().GetField(realFieldName);
            return fieldInfo.GetValue(this);
        }

        /// <summary>
        /// Set Field's value, Supported - std types, Enum types, Custom Setting (std type which need inspector's custom setting)
        /// </summary>
        ///<param name="fieldName"> target field name</param>
        ///<param name="gameConfigType"> target type</param>
        ///<param name="fieldValue"> Value</param>        
        public void SetFieldValue(string fieldName, GameConfigBaseEnum.GameConfigType gameConfigType,
            object fieldValue)
        {
            string realFieldName = fieldName;
            if (gameConfigType == GameConfigBaseEnum.GameConfigType.CustomString)
            {
                realFieldName += "_CustomString";
            }
            FieldInfo fieldInfo = GetType().GetField(realFieldName);
            fieldInfo.SetValue(this, fieldValue);
        }

    }//EOF Class
}//EON
