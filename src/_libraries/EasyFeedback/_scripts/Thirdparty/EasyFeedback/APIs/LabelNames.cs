namespace EasyFeedback.APIs {
    [System.Serializable]
    public struct LabelNames {
#pragma warning disable 0649
        public string   green,
                        yellow,
                        orange,
                        red,
                        purple,
                        blue,
                        sky,
                        lime;
#pragma warning restore 0649
    }
}
