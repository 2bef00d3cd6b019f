/*
 * Serialises single values, such as an integer or array, with JsonUtility by wrapping each in an
 * object with one field named value.
 */
using System;
using UnityEngine;

[Serializable]
public class JsonConverter {

    // Class that can be used to serialize simple objects, such as integer or array.
    private class JsonObject<T> {
#pragma warning disable 0649    // variable never assigned to
        [SerializeField]
        private T value;
#pragma warning restore 0649

        public JsonObject(T value) {
            this.value = value;
        }

        public T Value {
            get { return value; }
        }
    }

    /// <summary>
    /// Expects the wrapped form that Serialise produces; for example {"value":5} read as int gives
    /// 5.
    /// </summary>
    public static T Deserialise<T>(string json) {
        return JsonUtility.FromJson<JsonObject<T>>(json).Value;
    }

    public static void Deserialise<T>(string json, out T obj) {
        obj = JsonUtility.FromJson<JsonObject<T>>(json).Value;
    }

    public static string Serialise<T>(T value) {
        return JsonUtility.ToJson(new JsonObject<T>(value));
    }
}
