/*
 * FreeSql maps this class to erp.o_user_account. Each row is an account for a user id, with a name
 * and integer status and type codes. It keeps decimal columns for balance, frozen amount, total
 * recharged and amount withdrawn, plus nullable columns for creator, updater and their times.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "erp.o_user_account")]
    public sealed class ErpAccountEntity
    {
        /// <summary>
        /// Primary key without IsIdentity, so the caller must set Id before an insert.
        /// </summary>
        [Column(Name = "id", IsPrimary = true)]
        public Int64 Id { get; set; }

        [Column(Name = "user_id")]
        public Int64 UserId { get; set; }

        [Column(Name = "account_name")]
        public String AccountName { get; set; } = "";

        /// <summary>
        /// Status and type are plain integers, and nothing in this class defines what each value
        /// means.
        /// </summary>
        [Column(Name = "account_status")]
        public int AccountStatus { get; set; }

        [Column(Name = "account_type")]
        public int AccountType { get; set; }

        [Column(Name = "balance")]
        public Decimal Balance { get; set; }

        [Column(Name = "frozen_amount")]
        public Decimal FrozenAmount { get; set; }

        [Column(Name = "recharge_amount_total")]
        public Decimal RechargeAmountTotal { get; set; }

        [Column(Name = "withdrawn_amount")]
        public Decimal WithdrawnAmount { get; set; }

        [Column(Name = "withdraw_account_image_url")]
        public String WithdrawAccountImageUrl { get; set; } = "";

        /// <summary>
        /// These audit columns are nullable, so rows that lack them load as null.
        /// </summary>
        [Column(Name = "create_by")]
        public Int64? CreateBy { get; set; }

        [Column(Name = "update_by")]
        public Int64? UpdateBy { get; set; }

        [Column(Name = "create_time")]
        public DateTime? CreateTime { get; set; }

        [Column(Name = "update_time")]
        public DateTime? UpdateTime { get; set; }

    }
}
