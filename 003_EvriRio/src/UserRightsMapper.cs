/*
 * Stores user rights in a string, one character per right. The position of each UserRight comes
 * from the UserRightMetadata attribute on its enum member. A right is granted when its character
 * is checked with QuarofenStr.CharClass against "1NnΝν", and setting a right writes "1" or "0".
 * LetUserEditRights shows every right that has metadata as a checklist and writes the choices back
 * into the string.
 */
using System;
using System.Windows.Forms;

namespace EvriRio {

	/// <summary>
	/// Simple helper class to map UserRights letters to strings and vice-versa
	/// </summary>
	public class UserRightsMapper {

        /// <summary>
        /// Enum members without metadata are left out of the list. On cancel it returns false and
        /// leaves rights untouched. On confirm it writes every listed position, whether it was
        /// ticked or not.
        /// </summary>
        public static bool LetUserEditRights(string title, ref string rights, Form ownerForm) {
            Array a = Enum.GetValues(typeof(UserRight));
            ModelList rightsList = new ModelList();
            foreach (UserRight right in a) {
                UserRightMetadata meta = GetRightMetadata(right);
                if (meta != null) {
                    IModel rightModel = new ModelBase();
                    rightModel["caption"] = meta.Description;
                    rightModel["enabled"] = HasRight(rights, meta.Position);
                    rightModel["right"] = right;
                    rightsList.Add(rightModel);
                }
            }
            if (!Quest.SelectMany(title, rightsList, "caption", "enabled", ownerForm)) return false;

            foreach (IModel rightModel in rightsList) {
                UserRightMetadata meta = GetRightMetadata((UserRight)rightModel["right"]);
                if (meta != null) {
                    bool enableRight = Cv.ToBool(rightModel["enabled"]);
                    SetRight(ref rights, meta.Position, enableRight);
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the attribute from the enum member that has this value's name. It returns null
        /// when that member has no UserRightMetadata.
        /// </summary>
        public static UserRightMetadata GetRightMetadata(UserRight right) {
            System.Reflection.MemberInfo[] info = right.GetType().GetMember(right.ToString());
            if (info == null || info.Length == 0) return null;
            return (UserRightMetadata)(Attribute.GetCustomAttribute(info[0], typeof(UserRightMetadata)));
        }

		public static bool HasRight(string rights, int offset) {
			// A position past the end of the string counts as not granted. For example, "10" at
			// offset 5 returns false.
			if (offset >= rights.Length) return false;
			return QuarofenStr.CharClass(rights, offset, "1NnΝν");
		}

		public static bool HasRight(string rights, UserRight right) {
            UserRightMetadata meta = GetRightMetadata(right);
			if (meta == null) return false;
            return HasRight(rights, meta.Position);
        }

        public static void SetRight(ref string rights, int offset, bool enable) {
            rights = QuarofenStr.SetSubStr(rights, enable ? "1" : "0", offset, 1);
        }

        public static void SetRight(ref string rights, UserRight right, bool enable) {
            UserRightMetadata meta = GetRightMetadata(right);
            if (meta == null) return;
            SetRight(ref rights, meta.Position, enable);
        }
    }
}
