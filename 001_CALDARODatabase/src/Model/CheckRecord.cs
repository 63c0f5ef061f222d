/*
 * Describes one leak-check result row that serves both as an Entity Framework entity, stored
 * through CheckRecords in the context, and as a CsvHelper record, where each Name attribute sets
 * the CSV column header and DisplayName gives the same label to component-model consumers such as
 * grids. Required and MaxLength are checked by Entity Framework validation on SaveChanges and also
 * size the generated columns.
 */
using CsvHelper.Configuration.Attributes;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace CALDARO.Database.Model {
    /// <summary>
    /// Leak rate, pass threshold and pressure are kept as strings, so comparing LeakRate with
    /// OkLeakRate needs parsing first. Time is a long whose unit is set by the writing code. Id is
    /// the integer key, which Entity Framework by convention generates in the database, so new
    /// records leave it 0 before saving.
    /// </summary>
    public class CheckRecord {
        /// <summary>
        /// 编号
        /// </summary>
        [Key]
        [DisplayName("编号")]
        [Name("编号")]
        public int Id { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        [Required]
        [MaxLength(200)]
        [DisplayName("编码")]
        [Name("编码")]
        public string Code { get; set; }

        /// <summary>
        /// 漏率
        /// </summary>
        [Required]
        [MaxLength(100)]
        [DisplayName("漏率")]
        [Name("漏率")]
        public string LeakRate { get; set; }

        /// <summary>
        /// 合格漏率
        /// </summary>
        [Required]
        [MaxLength(100)]
        [DisplayName("合格漏率")]
        [Name("合格漏率")]
        public string OkLeakRate { get; set; }

        /// <summary>
        /// 检漏压力
        /// </summary>
        [Required]
        [MaxLength(100)]
        [DisplayName("检漏压力")]
        [Name("检漏压力")]
        public string LeakCheckPressure { get; set; }

        /// <summary>
        /// 检测结果
        /// </summary>
        [Required]
        [MaxLength(100)]
        [DisplayName("检测结果")]
        [Name("检测结果")]
        public string Result { get; set; }

        /// <summary>
        /// 检测人工号
        /// </summary>
        [MaxLength(100)]
        [DisplayName("检测人工号")]
        [Name("检测人工号")]
        public string DetectorAccount { get; set; }

        /// <summary>
        /// 检测人名称
        /// </summary>
        [MaxLength(100)]
        [DisplayName("检测人名称")]
        [Name("检测人名称")]
        public string DetectorName { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        [MaxLength(100)]
        [DisplayName("设备名称")]
        [Name("设备名称")]
        public string DeviceName { get; set; }

        /// <summary>
        /// 图表数据
        /// </summary>
        [MaxLength(100)]
        [DisplayName("图表数据Key")]
        [Name("图表数据Key")]
        public string PlotDataEntry { get; set; }

        /// <summary>
        /// 生成时间
        /// </summary>
        [Required]
        [DisplayName("时间")]
        [Name("时间")]
        public long Time { get; set; }
    }
}
