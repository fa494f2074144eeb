-- FreightApp database (MariaDB): one table per entity set of FreightEntities and AdminEntities
-- (src/Models), as mapped by FreightEntity.ssdl and AdminEntities.ssdl, plus the seed rows the code
-- reads and no screen writes. Reloads afresh: mysql freight < schema.sql

DROP TABLE IF EXISTS `BUDGET`;
DROP TABLE IF EXISTS `KM_M`;
DROP TABLE IF EXISTS `TRANSLOGIN`;
DROP TABLE IF EXISTS `HIE_M`;
DROP TABLE IF EXISTS `ZONE_M`;
DROP TABLE IF EXISTS `TRANSPORTER_M`;
DROP TABLE IF EXISTS `CONTRACT_M`;
DROP TABLE IF EXISTS `CUSTOMER_M`;
DROP TABLE IF EXISTS `DIESEL_M`;
DROP TABLE IF EXISTS `SALES`;
DROP TABLE IF EXISTS `SETTINGS`;
DROP TABLE IF EXISTS `TRANSINVOICE`;
DROP TABLE IF EXISTS `TRANSLOG`;
DROP TABLE IF EXISTS `VEHICLE_M`;
DROP TABLE IF EXISTS `ACCESSMATRIX`;
DROP TABLE IF EXISTS `APPLICATION`;
DROP TABLE IF EXISTS `APPMATRIX`;
DROP TABLE IF EXISTS `CUSTOM_ERROR`;
DROP TABLE IF EXISTS `LOGIN`;

CREATE TABLE `HIE_M` (
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `SEG` varchar(255) NULL,
  `HIE_NO` varchar(255) NULL,
  `HIE_DESC` varchar(255) NULL,
  `SOLD_TO_PARTY_CD` varchar(255) NULL,
  `SOLD_TO_PARTY_NM` varchar(255) NULL,
  `SHIP_TO_PARTY_LCN` varchar(255) NULL,
  `TERRETORY` varchar(255) NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `ZONE_M` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `STATE` varchar(255) NULL,
  `ZONE` varchar(255) NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `TRANSPORTER_M` (
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `VEN_CODE` varchar(255) NULL,
  `VEN_NAME` varchar(255) NULL,
  `VEN_TYPE` varchar(255) NULL,
  `VEN_ADDR` varchar(255) NULL,
  `CONTACT_PER` varchar(255) NULL,
  `CONTACT` varchar(255) NULL,
  `EMAIL` varchar(255) NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `BUDGET` (
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `HIE_M_ID` bigint NULL,
  `YEAR` varchar(255) NULL,
  `JAN` double NULL,
  `FEB` double NULL,
  `MAR` double NULL,
  `APR` double NULL,
  `MAY` double NULL,
  `JUN` double NULL,
  `JUL` double NULL,
  `AUG` double NULL,
  `SEP` double NULL,
  `OCT` double NULL,
  `NOV` double NULL,
  `DEC` double NULL,
  `INCOT` varchar(255) NULL,
  `PACK_SIZE` int NULL,
  `CONS_SIZE` int NULL,
  `FRT_PER_C` double NULL,
  `HIKE` double NULL,
  `FRT_PER_C_T` double NULL,
  `LOCK` varchar(255) NULL,
  `LAST_UPD_DT` datetime NULL,
  `LAST_UPD_BY` varchar(255) NULL,
  `JAN_QTY` double NULL,
  `FEB_QTY` double NULL,
  `MAR_QTY` double NULL,
  `APR_QTY` double NULL,
  `MAY_QTY` double NULL,
  `JUN_QTY` double NULL,
  `JUL_QTY` double NULL,
  `AUG_QTY` double NULL,
  `SEP_QTY` double NULL,
  `OCT_QTY` double NULL,
  `NOV_QTY` double NULL,
  `DEC_QTY` double NULL,
  `BOX_QTY` int NULL,
  PRIMARY KEY (`ID`),
  CONSTRAINT `FK_BUDGET_HIE_M` FOREIGN KEY (`HIE_M_ID`) REFERENCES `HIE_M` (`ID`)
);

CREATE TABLE `CONTRACT_M` (
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `VEH_NAME` varchar(255) NULL,
  `MONTYR` varchar(255) NULL,
  `AMOUNT` double NULL,
  `DESTINATION` varchar(255) NULL,
  `DTUPDATED` datetime NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `CUSTOMER_M` (
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `CUST_CODE` varchar(255) NULL,
  `CUST_NAME` varchar(255) NULL,
  `CUST_ADDR` varchar(255) NULL,
  `DESTINATION` varchar(255) NULL,
  `STATE` varchar(255) NULL,
  `CNTRY_CODE` varchar(255) NULL,
  `CNTRY_NAME` varchar(255) NULL,
  `CITY` varchar(255) NULL,
  `POST_CODE` varchar(255) NULL,
  `STREET` varchar(255) NULL,
  `TELEPH` varchar(255) NULL,
  `FAX` varchar(255) NULL,
  `INDUS` varchar(255) NULL,
  `DIST` varchar(255) NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `DIESEL_M` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `MONTYRDD` varchar(255) NULL,
  `PRICE_D` double NULL,
  `DT` datetime NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `KM_M` (
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `STATE` varchar(255) NULL,
  `ZONE` varchar(255) NULL,
  `DESTINATION` varchar(255) NULL,
  `KM` int NULL,
  `TRANSIT_TM` int NULL,
  `ZONE_ID` int NULL,
  PRIMARY KEY (`ID`),
  CONSTRAINT `FK_KM_M_ZONE_M` FOREIGN KEY (`ZONE_ID`) REFERENCES `ZONE_M` (`ID`)
);

CREATE TABLE `SALES` (
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `BILLING_DOC` varchar(255) NULL,
  `BILL_DT` varchar(255) NULL,
  `REF_NO` varchar(255) NULL,
  `SHIP_TO_PARTY` varchar(255) NULL,
  `NAME_SHIP_PARTY` varchar(255) NULL,
  `SOLD_TO_PARTY` varchar(255) NULL,
  `LCN_SHIP_PARTY` varchar(255) NULL,
  `NAME_SOLD_PARTY` varchar(255) NULL,
  `LCN_SOLD_PARTY` varchar(255) NULL,
  `MAT_NO` varchar(255) NULL,
  `MAT_DESC` varchar(255) NULL,
  `HIE_NO` varchar(255) NULL,
  `HIE_DESC` varchar(255) NULL,
  `BILL_QTY` bigint NULL,
  `BOX_QTY` int NULL,
  `FRT_AFT_ST` double NULL,
  `CITY` varchar(255) NULL,
  `COUNTRY_KEY` varchar(255) NULL,
  `INCOTERMS` varchar(255) NULL,
  `VENDOR` varchar(255) NULL,
  `TRANS_NAME` varchar(255) NULL,
  `LR_NO` varchar(255) NULL,
  `MNS_TRANSTY` varchar(255) NULL,
  `STATE_NM_SHIP` varchar(255) NULL,
  `STATE_NM_SOLD` varchar(255) NULL,
  `GST_NO_SOLD` varchar(255) NULL,
  `GST_NO_SHIP` varchar(255) NULL,
  `FREIGHT` double NULL,
  `REF_DOC` varchar(255) NULL,
  `VEH_NAME` varchar(255) NULL,
  `VEH_NO` varchar(255) NULL,
  `STATUS` varchar(255) NULL,
  `FREIGHT_T` double NULL,
  `DEN_PER` double NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `SETTINGS` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `NAME` varchar(255) NULL,
  `VALUE` varchar(255) NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `TRANSINVOICE` (
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `LR_NO` varchar(255) NULL,
  `BILL_DT` datetime NULL,
  `REP_DT` datetime NULL,
  `UNL_DT` datetime NULL,
  `STATUS` varchar(255) NULL,
  `UPDATED_BY` varchar(255) NULL,
  `UPDATED_DT` varchar(255) NULL,
  `NOTE` varchar(255) NULL,
  `SALES_ID` bigint NULL,
  `VENDOR` varchar(255) NULL,
  `FREIGHT` double NULL,
  `PENALTY` double NULL,
  `OTHCHRGS` double NULL,
  `DETENTION` double NULL,
  `FREIGHT_T` double NULL,
  `PENALTY_NOTE` varchar(255) NULL,
  `FPECODE` varchar(255) NULL,
  `BOX_QTY_T` int NULL,
  `BILL_QTY_T` bigint NULL,
  `DETN_NOTE` varchar(255) NULL,
  `DTN_DAYS` int NULL,
  `PEN_DAYS` int NULL,
  `EMP_LS` double NULL,
  `EMP_LS_RSN` varchar(255) NULL,
  `LOADABILITY` int NULL,
  `CNTR_AMT` double NULL,
  `DIST_KM` int NULL,
  `BILL_NO` varchar(255) NULL,
  `TRANS_NAME` varchar(255) NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `TRANSLOG` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `TRANS` varchar(255) NULL,
  `TRANS_DESC` varchar(255) NULL,
  `UPDATED_BY` varchar(255) NULL,
  `UPDATED_DT` datetime NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `TRANSLOGIN` (
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `USERID` varchar(255) NULL,
  `PASSWORD` varchar(255) NULL,
  `TM_ID` bigint NULL,
  `ACTIVESTATUS` varchar(255) NULL,
  `FIRSTPASSWORD` varchar(255) NULL,
  PRIMARY KEY (`ID`),
  CONSTRAINT `FK_TRANSLOGIN_TRANSPORTER_M` FOREIGN KEY (`TM_ID`) REFERENCES `TRANSPORTER_M` (`ID`)
);

CREATE TABLE `VEHICLE_M` (
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `VEH_NAME` varchar(255) NULL,
  `VEH_CODE` varchar(255) NULL,
  `VEH_AVG` varchar(255) NULL,
  `LOADABILITY` int NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `ACCESSMATRIX` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `USERID` varchar(255) NULL,
  `APP` varchar(255) NULL,
  `APP_VIEW` varchar(255) NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `APPLICATION` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `APP` varchar(255) NULL,
  `APP_VIEW` varchar(255) NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `APPMATRIX` (
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `APPNAME` varchar(255) NULL,
  `USERID` varchar(255) NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `CUSTOM_ERROR` (
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `ERROR_NO` bigint NULL,
  `ERROR_DESC` longtext NULL,
  `ERROR_MSG` longtext NULL,
  `CONTROLLERNAME` varchar(255) NULL,
  `ACTIONNAME` varchar(255) NULL,
  `CREATED_DATE` datetime NULL,
  PRIMARY KEY (`ID`)
);

CREATE TABLE `LOGIN` (
  `USERID` varchar(255) NULL,
  `PASSWORD` varchar(255) NULL,
  `REGID` varchar(255) NULL,
  `ACTIVESTATUS` varchar(255) NULL,
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `FIRSTPASSWORD` varchar(255) NULL,
  PRIMARY KEY (`ID`)
);

-- First sign-in as admin / PASSWORD asks for a new password (PASSWORD = FIRSTPASSWORD). Passwords are
-- kept hashed (salt:hash, PBKDF2 with SHA-256, Base64), as FreightApp.Passwords makes them.
INSERT INTO `LOGIN` (`USERID`, `PASSWORD`, `FIRSTPASSWORD`, `ACTIVESTATUS`) VALUES ('admin', 'hoBMYuGLS66gg+GM89EzxA==:G/YH6Ss2ni54t8eewndF6wAMsByFeE5X9jwbWkpoLxs=', 'hoBMYuGLS66gg+GM89EzxA==:G/YH6Ss2ni54t8eewndF6wAMsByFeE5X9jwbWkpoLxs=', 'A');

-- PENCHARGES, DETCHARGES: penalty and detention rates per day (whole numbers);
-- DOWNLOADFILE: folder, ending in '/', where report CSVs are written.
INSERT INTO `SETTINGS` (`NAME`, `VALUE`) VALUES ('PENCHARGES', '500'), ('DETCHARGES', '1000'), ('DOWNLOADFILE', '/tmp/freight-reports/');
