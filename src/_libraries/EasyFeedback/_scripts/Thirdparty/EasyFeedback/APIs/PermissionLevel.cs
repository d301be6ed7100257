/*
 * Permission levels org, private and public; @ lets keywords serve as member names.
 */
namespace EasyFeedback.APIs{
    public enum PermissionLevel{ org, @private, @public }
}
