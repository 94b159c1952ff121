-- MariaDB schema: the four databases and every table and column the entities map.
-- Loaded by database.sh; every statement can run again on an existing database.
CREATE DATABASE IF NOT EXISTS wxxd CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE DATABASE IF NOT EXISTS bxx CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE DATABASE IF NOT EXISTS erp CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE DATABASE IF NOT EXISTS weidian CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE TABLE IF NOT EXISTS bxx.`product_buy_url_notes` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `add_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `mdy_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `user_name` VARCHAR(255) NULL DEFAULT '',
  `spu_code` VARCHAR(255) NULL DEFAULT '',
  `buy_url_notes` TEXT NULL DEFAULT '',
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`wx_shop_default_address` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `add_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `mdy_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `user_id` VARCHAR(255) NULL DEFAULT '',
  `shop_id` VARCHAR(255) NULL DEFAULT '',
  `province_name` VARCHAR(255) NULL DEFAULT '',
  `city_name` VARCHAR(255) NULL DEFAULT '',
  `county_name` VARCHAR(255) NULL DEFAULT '',
  `detail_info` VARCHAR(255) NULL DEFAULT '',
  `tel_number` VARCHAR(255) NULL DEFAULT '',
  `user_name` VARCHAR(255) NULL DEFAULT '',
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS erp.`o_user_account` (
  `id` BIGINT NOT NULL DEFAULT 0,
  `user_id` BIGINT NOT NULL DEFAULT 0,
  `account_name` VARCHAR(255) NULL DEFAULT '',
  `account_status` INT NOT NULL DEFAULT 0,
  `account_type` INT NOT NULL DEFAULT 0,
  `balance` DECIMAL(18,2) NOT NULL DEFAULT 0,
  `frozen_amount` DECIMAL(18,2) NOT NULL DEFAULT 0,
  `recharge_amount_total` DECIMAL(18,2) NOT NULL DEFAULT 0,
  `withdrawn_amount` DECIMAL(18,2) NOT NULL DEFAULT 0,
  `withdraw_account_image_url` VARCHAR(255) NULL DEFAULT '',
  `create_by` BIGINT NULL,
  `update_by` BIGINT NULL,
  `create_time` DATETIME NULL,
  `update_time` DATETIME NULL,
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS erp.`o_shop_group` (
  `corporate_account_user_id` BIGINT NOT NULL DEFAULT 0,
  `manage_user_id` BIGINT NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS erp.`o_shop` (
  `id` BIGINT NOT NULL DEFAULT 0,
  `corporate_account_user_id` BIGINT NULL,
  `app_key` VARCHAR(255) NULL DEFAULT '',
  `manage_user_id` BIGINT NULL,
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`express_optimize_remark` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `add_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `mdy_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `shop_id` VARCHAR(255) NULL DEFAULT '',
  `order_id` VARCHAR(255) NULL DEFAULT '',
  `remark` VARCHAR(255) NULL DEFAULT '',
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`express_optimize_rst` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `add_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `mdy_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `shop_id` VARCHAR(255) NULL DEFAULT '',
  `order_id` VARCHAR(255) NULL DEFAULT '',
  `optimize_rst` VARCHAR(255) NULL DEFAULT '',
  `waybill_id` VARCHAR(255) NULL DEFAULT '',
  `delivery_name` VARCHAR(255) NULL DEFAULT '',
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`order_decrypt_address` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `add_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `mdy_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `shop_id` VARCHAR(255) NULL DEFAULT '',
  `order_id` VARCHAR(255) NULL DEFAULT '',
  `order_address` TEXT NULL DEFAULT '',
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`pdd_shop` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `add_time` DATETIME NULL,
  `mdy_time` DATETIME NULL,
  `login_name` VARCHAR(255) NULL DEFAULT '',
  `login_pass` VARCHAR(255) NULL DEFAULT '',
  `cookie` TEXT NULL DEFAULT '',
  `cookie2` TEXT NULL DEFAULT '',
  `anti_contents` TEXT NULL DEFAULT '',
  `pddid` VARCHAR(255) NULL DEFAULT '',
  `mall_id` VARCHAR(255) NULL DEFAULT '',
  `shop_id` VARCHAR(255) NULL DEFAULT '',
  `shop_account` VARCHAR(255) NULL DEFAULT '',
  `user_name` VARCHAR(255) NULL DEFAULT '',
  `sub_user_name` VARCHAR(255) NULL DEFAULT '',
  `group_name` VARCHAR(255) NULL DEFAULT '',
  `add_sub_sa_time` DATETIME NULL,
  `operate_sub_sa_name` VARCHAR(255) NULL DEFAULT '',
  `company_name` VARCHAR(255) NULL DEFAULT '',
  `notes` VARCHAR(255) NULL DEFAULT '',
  `login_status` VARCHAR(255) NULL DEFAULT '',
  `login_status2` VARCHAR(255) NULL DEFAULT '',
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS bxx.`shop` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `add_time` DATETIME NULL,
  `mdy_time` DATETIME NULL,
  `login_name` VARCHAR(255) NULL DEFAULT '',
  `login_pass` VARCHAR(255) NULL DEFAULT '',
  `cookie` TEXT NULL DEFAULT '',
  `cookie2` TEXT NULL DEFAULT '',
  `shop_id` VARCHAR(255) NULL DEFAULT '',
  `mall_id` VARCHAR(255) NULL DEFAULT '',
  `shop_account` VARCHAR(255) NULL DEFAULT '',
  `sub_user_name` VARCHAR(255) NULL DEFAULT '',
  `user_name` VARCHAR(255) NULL DEFAULT '',
  `group_name` VARCHAR(255) NULL DEFAULT '',
  `add_sub_sa_time` DATETIME NULL,
  `operate_sub_sa_name` VARCHAR(255) NULL DEFAULT '',
  `company_name` VARCHAR(255) NULL DEFAULT '',
  `notes` VARCHAR(255) NULL DEFAULT '',
  `login_status` VARCHAR(255) NULL DEFAULT '',
  `login_status2` VARCHAR(255) NULL DEFAULT '',
  `add_product_remaining` INT NOT NULL DEFAULT 0,
  `add_product_month` INT NOT NULL DEFAULT 0,
  `pddid` VARCHAR(255) NULL DEFAULT '',
  `anti_contents` TEXT NULL DEFAULT '',
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`product_select` (
  `shop_id` VARCHAR(255) NULL DEFAULT '',
  `operate_sub_sa_name` VARCHAR(255) NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS bxx.`shop_api_auth` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `ShopId` VARCHAR(255) NULL DEFAULT '',
  `AppKey` VARCHAR(255) NULL DEFAULT '',
  `AppSecret` VARCHAR(255) NULL DEFAULT '',
  `AccessToken` TEXT NULL DEFAULT '',
  `RefreshToken` TEXT NULL DEFAULT '',
  `ApiAuthStatus` VARCHAR(255) NULL DEFAULT '',
  `ExpiresTime` DATETIME NULL,
  `UpdateTime` DATETIME NULL,
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS bxx.`shop_add_prod_count` (
  `shop_id` VARCHAR(255) NOT NULL,
  `shop_account` VARCHAR(255) NULL DEFAULT '',
  `add_product_remaining` INT NOT NULL DEFAULT 0,
  `add_product_month` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`shop_id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`shop_add_prod_count` (
  `shop_id` VARCHAR(255) NOT NULL,
  `shop_account` VARCHAR(255) NULL DEFAULT '',
  `add_product_remaining` INT NOT NULL DEFAULT 0,
  `add_product_month` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`shop_id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`third_product_select` (
  `shop_id` VARCHAR(255) NULL DEFAULT '',
  `operate_sub_sa_name` VARCHAR(255) NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS wxxd.`wx_token` (
  `id` INT NOT NULL DEFAULT 0,
  `tokens` TEXT NULL DEFAULT '',
  `mdy_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`express_optimize` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `status` INT NOT NULL DEFAULT 0,
  `user_name` VARCHAR(255) NULL DEFAULT '',
  `delivery_id` VARCHAR(255) NULL DEFAULT '',
  `delivery_name` VARCHAR(255) NULL DEFAULT '',
  `waybill_id` VARCHAR(255) NULL DEFAULT '',
  `bind_order_id` VARCHAR(255) NULL DEFAULT '',
  `order_id` VARCHAR(255) NULL DEFAULT '',
  `shop_id` VARCHAR(255) NULL DEFAULT '',
  `add_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `use_time` DATETIME NULL,
  `waybill_pickup_time` DATETIME NULL,
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS weidian.`shop` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `login_name` VARCHAR(255) NULL DEFAULT '',
  `login_pass` VARCHAR(255) NULL DEFAULT '',
  `cookie` TEXT NULL DEFAULT '',
  `cookie2` TEXT NULL DEFAULT '',
  `shop_id` VARCHAR(255) NULL DEFAULT '',
  `mall_id` VARCHAR(255) NULL DEFAULT '',
  `wd_token` VARCHAR(255) NULL DEFAULT '',
  `shop_account` VARCHAR(255) NULL DEFAULT '',
  `sub_user_name` VARCHAR(255) NULL DEFAULT '',
  `user_name` VARCHAR(255) NULL DEFAULT '',
  `group_name` VARCHAR(255) NULL DEFAULT '',
  `company_name` VARCHAR(255) NULL DEFAULT '',
  `notes` VARCHAR(255) NULL DEFAULT '',
  `login_status` VARCHAR(255) NULL DEFAULT '',
  `login_status2` VARCHAR(255) NULL DEFAULT '',
  `operate_sub_sa_name` VARCHAR(255) NULL DEFAULT '',
  `add_time` DATETIME NULL,
  `mdy_time` DATETIME NULL,
  `add_sub_sa_time` DATETIME NULL,
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`user_points_shop_expire` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `shop_id` VARCHAR(255) NULL DEFAULT '',
  `expire_time` INT NOT NULL DEFAULT 0,
  `add_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `mdy_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`shop` (
  `never_expires` TINYINT(1) NOT NULL DEFAULT 0,
  `id` INT NOT NULL AUTO_INCREMENT,
  `login_name` VARCHAR(255) NULL DEFAULT '',
  `login_pass` VARCHAR(255) NULL DEFAULT '',
  `cookie` TEXT NULL DEFAULT '',
  `cookie2` TEXT NULL DEFAULT '',
  `anti_contents` TEXT NULL DEFAULT '',
  `openid` VARCHAR(255) NULL DEFAULT '',
  `shop_id` VARCHAR(255) NULL DEFAULT '',
  `shop_account` VARCHAR(255) NULL DEFAULT '',
  `sub_user_name` VARCHAR(255) NULL DEFAULT '',
  `user_name` VARCHAR(255) NULL DEFAULT '',
  `group_name` VARCHAR(255) NULL DEFAULT '',
  `add_time` DATETIME NULL,
  `mdy_time` DATETIME NULL,
  `company_name` VARCHAR(255) NULL DEFAULT '',
  `notes` VARCHAR(255) NULL DEFAULT '',
  `login_status` VARCHAR(255) NULL DEFAULT '',
  `add_product_remaining` INT NOT NULL DEFAULT 0,
  `add_product_month` TINYINT UNSIGNED NOT NULL DEFAULT 0,
  `operate_sub_sa_name` VARCHAR(255) NULL DEFAULT '',
  `add_sub_sa_time` DATETIME NULL,
  `login_status2` VARCHAR(255) NULL DEFAULT '',
  `used` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`oem` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `oem_id` VARCHAR(255) NULL DEFAULT '',
  `oem_name` VARCHAR(255) NULL DEFAULT '',
  `oem_owner` VARCHAR(255) NULL DEFAULT '',
  `oem_icon` VARCHAR(255) NULL DEFAULT '',
  `oem_img` VARCHAR(255) NULL DEFAULT '',
  `add_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `mdy_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `is_del` TINYINT UNSIGNED NOT NULL DEFAULT 0,
  `available_balance` BIGINT NOT NULL DEFAULT 0,
  `frozen_balance` BIGINT NOT NULL DEFAULT 0,
  `total_rebate_amount` BIGINT NOT NULL DEFAULT 0,
  `total_withdraw_amount` BIGINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`user` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `nick_name` VARCHAR(255) NULL DEFAULT '',
  `user_name` VARCHAR(255) NULL DEFAULT '',
  `password` VARCHAR(255) NULL DEFAULT '',
  `card_id` VARCHAR(255) NULL DEFAULT '',
  `group_id` TINYINT NOT NULL DEFAULT 0,
  `parent_user_name` VARCHAR(255) NULL DEFAULT '',
  `oem_id` VARCHAR(255) NULL DEFAULT '',
  `mobile` VARCHAR(255) NULL DEFAULT '',
  `add_time` DATETIME NULL,
  `mdy_time` DATETIME NULL,
  `company_name` VARCHAR(255) NULL DEFAULT '',
  `notes` VARCHAR(255) NULL DEFAULT '',
  `sa_level` SMALLINT NULL,
  `authority` TEXT NULL DEFAULT '',
  `forbidden_page` TEXT NULL DEFAULT '',
  `points` DECIMAL(18,2) NOT NULL DEFAULT 0,
  `recharge_points_total` DECIMAL(18,2) NULL,
  `shop_points_per_month` INT NOT NULL DEFAULT 0,
  `balance` DECIMAL(18,2) NULL,
  `recharge_amount_total` DECIMAL(18,2) NULL,
  `postage_per_order` DECIMAL(18,2) NULL,
  `refund_postage_per_order` DECIMAL(18,2) NULL,
  `gift_oem_amount_per_order` DECIMAL(18,2) NULL,
  `sync_logistics_per_order` DECIMAL(18,2) NULL,
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`user_payment_record` (
  `id` BIGINT NOT NULL AUTO_INCREMENT,
  `type` INT NOT NULL DEFAULT 0,
  `amount` DECIMAL(18,2) NULL,
  `oem_amount` DECIMAL(18,2) NULL,
  `balance` DECIMAL(18,2) NULL,
  `user_name` VARCHAR(255) NULL DEFAULT '',
  `platform_code` VARCHAR(255) NULL DEFAULT '',
  `order_id` VARCHAR(255) NULL DEFAULT '',
  `after_sale_id` BIGINT NULL,
  `create_by` VARCHAR(255) NULL DEFAULT '',
  `create_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `update_by` VARCHAR(255) NULL DEFAULT '',
  `update_time` DATETIME NULL,
  `is_deleted` INT NOT NULL DEFAULT 0,
  `remark` VARCHAR(255) NULL DEFAULT '',
  `counterparty_account_name` VARCHAR(255) NULL DEFAULT '',
  `settlement` TINYINT UNSIGNED NOT NULL DEFAULT 0,
  `refund_flow_no` VARCHAR(255) NULL DEFAULT '',
  `settlement_time` DATETIME NULL,
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`user_points_record` (
  `id` BIGINT NOT NULL AUTO_INCREMENT,
  `user_name` VARCHAR(255) NULL DEFAULT '',
  `user_nick` VARCHAR(255) NULL DEFAULT '',
  `delta_points` DECIMAL(18,2) NOT NULL DEFAULT 0,
  `new_points` DECIMAL(18,2) NULL,
  `option_type` VARCHAR(255) NULL DEFAULT '',
  `operator_type` VARCHAR(255) NULL DEFAULT '',
  `operator_name` VARCHAR(255) NULL DEFAULT '',
  `shop_id` VARCHAR(255) NULL DEFAULT '',
  `shop_account` VARCHAR(255) NULL DEFAULT '',
  `remark` VARCHAR(255) NULL DEFAULT '',
  `counterparty_account_name` VARCHAR(255) NULL DEFAULT '',
  `out_trade_no` VARCHAR(255) NULL DEFAULT '',
  `add_time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `settlement` TINYINT(1) NOT NULL DEFAULT 0,
  `settlement_time` DATETIME NULL,
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`user_points_top_up_msg` (
  `id` BIGINT NOT NULL AUTO_INCREMENT,
  `op_rst` VARCHAR(255) NULL DEFAULT '',
  `user_name` VARCHAR(255) NULL DEFAULT '',
  `nick_name` VARCHAR(255) NULL DEFAULT '',
  `msg` TEXT NULL DEFAULT '',
  PRIMARY KEY (`id`)
);
CREATE TABLE IF NOT EXISTS wxxd.`user_top_up_qrcode` (
  `agent_code` VARCHAR(255) NOT NULL,
  `qrcode_base64` MEDIUMTEXT NULL DEFAULT '',
  PRIMARY KEY (`agent_code`)
);
