/*
 * Who may send invitations: admins, at 0, or members.
 */
namespace EasyFeedback.APIs{
    public enum Invitations{ admins, members }
}
