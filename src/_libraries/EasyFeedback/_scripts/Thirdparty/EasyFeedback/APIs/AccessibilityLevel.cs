/*
 * Board access levels; @public escapes the keyword so the member is named public.
 */
namespace EasyFeedback.APIs {
    public enum AccessibilityLevel { 
        disabled,
        members,
        observers,
        org,
        @public
    }
}
