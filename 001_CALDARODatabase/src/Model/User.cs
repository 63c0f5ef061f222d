using System.ComponentModel.DataAnnotations;

namespace CALDARO.Database.Model {
    /// <summary>
    /// Required and MaxLength limits are checked when SaveChanges validates, and a violation throws
    /// rather than truncating.
    /// </summary>
    public class User {

        [Key]
        public int Id { get; set; }

        /// <summary>
        /// 工号
        /// </summary>
        [Required]
        [MaxLength(100)]
        public string Account { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        [Required]
        [MaxLength(100)]
        public string UserName { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        [Required]
        [MaxLength(20)]
        public string Password { get; set; }

        /// <summary>
        /// 用户权限
        /// </summary>
        [Required]
        public UserAuthority Authority { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [Required]
        public bool Enable { get; set; }

        /// <summary>
        /// 最后更新时间
        /// </summary>
        public long LastUpdateTime { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
    }

    /// <summary>
    /// Stored as its integer value (Operator 0, Administrator 1, SuperAdministrator 2), so
    /// reordering or inserting members changes the authority of existing users.
    /// </summary>
    public enum UserAuthority {
        /// <summary>
        /// 操作员
        /// </summary>
        Operator,

        /// <summary>
        /// 管理员
        /// </summary>
        Administrator,

        /// <summary>
        /// 超级管理员
        /// </summary>
        SuperAdministrator
    }
}
