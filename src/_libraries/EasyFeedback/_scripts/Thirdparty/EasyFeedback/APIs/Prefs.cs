namespace EasyFeedback.APIs {
    [System.Serializable]
    public struct Prefs {
#pragma warning disable 0649
        /// <summary>
        /// Nullable fields keep an absent value as null, separate from false or an enum's first
        /// member.
        /// </summary>
        public System.Nullable<PermissionLevel> permissionLevel;
        public System.Nullable<AccessibilityLevel> voting,
                                                    comments;
        public System.Nullable<Invitations> invitations;
        public System.Nullable<bool> selfJoin;
        public System.Nullable<bool> cardCovers;
        public System.Nullable<CardAgeMode> cardAging;
        public System.Nullable<bool> calendarFeedEnabled;

        // Background
        public string background;
        /// <summary>
        /// Typed object, so the image data's shape is not fixed by this struct.
        /// </summary>
        public object backgroundImage;
        public object backgroundImageScaled;
        public System.Nullable<bool> backgroundTile;
        public string backgroundBrightness;
        public string backgroundColor;

        // Permissions
        public System.Nullable<bool> canBePublic,
                                        canBeOrg,
                                        canBePrivate,
                                        canInvite;
#pragma warning restore 0649
    }
}
