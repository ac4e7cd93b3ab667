-- The database objects that the data-access classes read, in PostgreSQL (which stands in for
-- SQL Server here): only the columns that the code names, plus keys. R is the row state
-- (0 live, 2 removed), T a second state flag (0 live). Loaded by stubs/sqlserver/start.

-- Masters
CREATE TABLE GodCategory (GodCategoryId varchar(20) PRIMARY KEY, Name varchar(100), R int DEFAULT 0, T int DEFAULT 0);
CREATE TABLE Form (FormId varchar(50) PRIMARY KEY, Remark varchar(200), TNO varchar(20), R int DEFAULT 0, T int DEFAULT 0);
CREATE TABLE IFSCCodeList (IFSCMastId varchar(11) PRIMARY KEY, BKName varchar(100), BranchName varchar(100), MICRCode varchar(9));

-- Posting: audit trail, head-office queue, transaction numbers
CREATE TABLE UpdateTrack (UpdateTrackId serial PRIMARY KEY, TableName varchar(50), RecId varchar(50), Entry varchar(10), TNO varchar(20), UserId varchar(20), TrackDt timestamp);
CREATE TABLE HOData (HODataId serial PRIMARY KEY, TableName varchar(50), RecId varchar(50), Entry varchar(10), TNO varchar(20));
CREATE TABLE TranCounter (TranCounterId int PRIMARY KEY, LastNo bigint NOT NULL);
INSERT INTO TranCounter VALUES (1, 0);

-- Settings, branches, company, devices
CREATE TABLE ConfigMast (ConfigMastId varchar(20), UserId varchar(20) DEFAULT '', NValue numeric(18,2), CharValue varchar(500), AnyValue varchar(500), PRIMARY KEY (ConfigMastId, UserId));
CREATE TABLE Loc (LocId varchar(20) PRIMARY KEY, IsCore int DEFAULT 0, IsHo int DEFAULT 0, BookBeginDt date, R int DEFAULT 0);
CREATE TABLE Sec (SecId varchar(20) PRIMARY KEY, Secname varchar(100), SecnameK varchar(100));
CREATE TABLE Company (CompanyId varchar(20) PRIMARY KEY, SysName varchar(100), AisCustId varchar(20), AuthorisedPC varchar(4000));
CREATE TABLE AuthDevice (AuthDeviceId varchar(20) PRIMARY KEY, AisCustId varchar(20), SysName varchar(100), MacId varchar(200), AppPath varchar(500), BranchId varchar(20), IsAuthDevice int DEFAULT 1, MajorVerSyncDt timestamp, MinorVerSyncDt timestamp, R int DEFAULT 0, T int DEFAULT 0);
CREATE TABLE ScheduleMast (ScheduleMastId varchar(50) PRIMARY KEY, Status varchar(20));
CREATE TABLE SMSMast (SMSMastId varchar(50) PRIMARY KEY, LastExDt timestamp);
CREATE TABLE SyncMast (SyncMastId varchar(50) PRIMARY KEY, TDT timestamp, R int DEFAULT 0, T int DEFAULT 0);

-- Accounts. BalSheet: 1 for a balance-sheet account, 0 for a profit-and-loss account.
CREATE TABLE Account (AcMastId varchar(20) PRIMARY KEY, Account varchar(100), AccountK varchar(100), AcParentId varchar(20), Type varchar(10), BalSheet int DEFAULT 0, DrCr varchar(2), RefAcMastId varchar(20), AcActId varchar(20), ShrinkType int DEFAULT 0, PrintOrder int DEFAULT 0, Pname varchar(100), R int DEFAULT 0, T int DEFAULT 0);
CREATE TABLE AcMast (AcMastId varchar(20) PRIMARY KEY, IsClosed int DEFAULT 0);
CREATE TABLE AcHead (AcMastId varchar(20) PRIMARY KEY, Pfix varchar(20), R int DEFAULT 0);
CREATE TABLE AcSub (AcMastId varchar(20) PRIMARY KEY, Account varchar(50), ShortAc varchar(20), Pfix varchar(10), Pzero varchar(10), VcNo int, Sfix varchar(10), Name varchar(100), PartyMastId varchar(20), R int DEFAULT 0);
CREATE TABLE AcMastK (AcMastId varchar(20), Lang varchar(10), NameK varchar(100), R int DEFAULT 0, PRIMARY KEY (AcMastId, Lang));
CREATE TABLE DescACMast (AcMastId varchar(20) PRIMARY KEY, AcActId varchar(20), R int DEFAULT 0);
CREATE TABLE PartyAll (PartyMastId varchar(20) PRIMARY KEY, PartyNo varchar(20), Pfix varchar(10), VcNo int, Sfix varchar(10), MemHdPfix varchar(10), MemNoVcNo int, MemberNo varchar(20));
CREATE TABLE finperiod (YearStartDt date PRIMARY KEY, YearEndDt date);
CREATE TABLE Trig_CurAc (YearStartYr int PRIMARY KEY);
CREATE TABLE ywise (ywiseId varchar(20) PRIMARY KEY, Dt date, LocId varchar(20), SecId varchar(20), AcMastId varchar(20), Dr numeric(18,2) DEFAULT 0, Cr numeric(18,2) DEFAULT 0, R int DEFAULT 0, T int DEFAULT 0);
CREATE TABLE repaclink (RepAcLinkId varchar(20) PRIMARY KEY, AcMastId varchar(20), DispName varchar(100), DispNameK varchar(100), PrintOrder int, R int DEFAULT 0, T int DEFAULT 0);
CREATE TABLE repaclinkdet (RepAcLinkId varchar(20), AcHeadId varchar(20), AcMastId varchar(20), R int DEFAULT 0, T int DEFAULT 0, PRIMARY KEY (RepAcLinkId, AcHeadId));
CREATE TABLE ProvTrMast (ProvTrMastId varchar(20) PRIMARY KEY, FromDt date, ToDt date, LocId varchar(20), SecId varchar(20), VcTypeId varchar(20));
CREATE TABLE ProvTrDet (ProvTrDetId varchar(20) PRIMARY KEY, ProvTrMastId varchar(20), EffectCode varchar(10), IncomeExpAcMastId varchar(20), BalsheetAcMastId varchar(20), Dr numeric(18,2) DEFAULT 0, Cr numeric(18,2) DEFAULT 0, R int DEFAULT 0, T int DEFAULT 0);

-- Vouchers: a bill (Billmast) and its voucher lines. AcMastId is the account, AcHeadId and
-- AcSubId its head and sub-account, DescAcMastId the account on the other side.
CREATE TABLE VoucherBillType (VoucherBillTypeId varchar(20) PRIMARY KEY, Pfix varchar(10), Pname varchar(100), ShrinkType int DEFAULT 0, R int DEFAULT 0);
CREATE TABLE Billmast (BillMastId varchar(20) PRIMARY KEY, Dt date, UN varchar(20), UC varchar(20), AP varchar(20), VcTypeId varchar(20), VcTypeSubId varchar(20), BillNo varchar(20), Pfix varchar(10), VcNo int, Sfix varchar(10), MId varchar(20), LocId varchar(20), SecId varchar(20), PhId varchar(20), ShrinkType int DEFAULT 0, R int DEFAULT 0, T int DEFAULT 0);
CREATE TABLE Narration (BillMastId varchar(20) PRIMARY KEY, Narration varchar(500), R int DEFAULT 0);
CREATE TABLE Voucher (VoucherId varchar(20) PRIMARY KEY, BillMastId varchar(20), Dt date, AcMastId varchar(20), AcHeadId varchar(20), AcSubId varchar(20), DescAcMastId varchar(20), Remark varchar(200), CqLeafNo varchar(20), slno int, Dr numeric(18,2) DEFAULT 0, Cr numeric(18,2) DEFAULT 0, LocId varchar(20), SecId varchar(20), R int DEFAULT 0, T int DEFAULT 0);

-- The day book's rows: one a live voucher line of a live bill, with its accounts, bill type,
-- narration, party and section. AcShrinkType, VouchShrinkType and BillShrinkType are the
-- shrink rules of the account, of the bill type and of the bill.
CREATE VIEW DayBookView AS
SELECT Billmast.Dt, Billmast.UN, Billmast.UC, Billmast.AP, Voucher.AcMastId, Voucher.AcHeadId, Voucher.AcSubId,
       Voucher.VoucherId, Billmast.BillMastId, Voucher.slno, Billmast.VcTypeId,
       VoucherBillType.Pname AS BillTypePname, VoucherBillType.Pfix AS Abrivation, Narration.Narration,
       Account.Account, Account.AccountK, Account.PrintOrder, Account.Pname, AcHead.Pfix AS AcHeadPfix,
       AcSub.Account AS AcNo, AcSub.ShortAc, AcSub.Pfix AS AcSubPfix, AcSub.Pzero AS AcSubPzero,
       AcSub.VcNo AS AcSubVcNo, AcSub.Sfix AS AcSubSfix, AcSub.Name, AcMastK.NameK, Voucher.Remark AS Remarks,
       Billmast.BillNo, Billmast.Pfix AS BillPfix, Billmast.VcNo AS BillVcNo, Billmast.Sfix AS BillSfix,
       Billmast.MId, Billmast.SecId, Billmast.LocId, Billmast.PhId,
       PartyAll.Pfix AS PartyNoPfix, PartyAll.VcNo AS PartyNoVcno, PartyAll.Sfix AS PartyNoSfix, PartyAll.PartyNo,
       PartyAll.MemHdPfix, PartyAll.MemNoVcNo, PartyAll.MemberNo, Voucher.CqLeafNo, Sec.Secname, Sec.SecnameK,
       Voucher.Dr, Voucher.Cr, DescACMast.AcActId AS DescAcActId,
       COALESCE(Account.ShrinkType, 0) AS AcShrinkType, COALESCE(VoucherBillType.ShrinkType, 0) AS VouchShrinkType,
       Billmast.ShrinkType AS BillShrinkType
FROM Billmast
INNER JOIN Voucher ON Billmast.BillMastId = Voucher.BillMastId AND Voucher.R = 0
LEFT OUTER JOIN Narration ON Billmast.BillMastId = Narration.BillMastId AND Narration.R = 0
LEFT OUTER JOIN VoucherBillType ON Billmast.VcTypeSubId = VoucherBillType.VoucherBillTypeId AND VoucherBillType.R = 0
LEFT OUTER JOIN AcSub ON Voucher.AcSubId = AcSub.AcMastId AND AcSub.R = 0
LEFT OUTER JOIN AcMastK ON AcSub.AcMastId = AcMastK.AcMastId AND AcMastK.R = 0
LEFT OUTER JOIN AcHead ON Voucher.AcHeadId = AcHead.AcMastId AND AcHead.R = 0
LEFT OUTER JOIN Account ON Voucher.AcMastId = Account.AcMastId AND Account.R = 0
LEFT OUTER JOIN DescACMast ON Voucher.DescAcMastId = DescACMast.AcMastId AND DescACMast.R = 0
LEFT OUTER JOIN PartyAll ON AcSub.PartyMastId = PartyAll.PartyMastId
LEFT OUTER JOIN Sec ON Billmast.SecId = Sec.SecId
WHERE Billmast.R = 0 AND Billmast.T = 0 AND COALESCE(Account.AcActId, '') <> '#ACACTCASH';

-- The day book of a core branch reads the same rows.
CREATE VIEW DayBookViewCore AS SELECT * FROM DayBookView;

-- dbo.AcClBal: the balance (debits less credits) of an account's live vouchers up to asonDt; a
-- profit-and-loss account counts from yearStart, a balance-sheet account from the start. '#ALL'
-- for locId or secId skips that filter.
CREATE SCHEMA dbo;
CREATE FUNCTION dbo.AcClBal(pAcMastId varchar, pAsonDt text, pYearStart text, pLocId text, pSecId text) RETURNS numeric
LANGUAGE sql STABLE AS $$
    SELECT COALESCE(SUM(v.Dr - v.Cr), 0)
    FROM Voucher v JOIN Account a ON a.AcMastId = v.AcMastId
    WHERE v.AcMastId = pAcMastId AND v.R = 0 AND v.Dt <= pAsonDt::date
      AND (a.BalSheet = 1 OR v.Dt >= COALESCE(NULLIF(pYearStart, '')::date, '-infinity'))
      AND (pLocId = '#ALL' OR v.LocId = pLocId) AND (pSecId = '#ALL' OR v.SecId = pSecId) $$;

-- dbo.AcTrade: mode 0, the balance before fromDt; 1, the debits from fromDt to toDt; 2, the
-- credits. NULL for an account without vouchers.
CREATE FUNCTION dbo.AcTrade(pAcMastId varchar, pFromDt text, pToDt text, pLocId text, pSecId text, pMode int) RETURNS numeric
LANGUAGE sql STABLE AS $$
    SELECT SUM(CASE pMode WHEN 0 THEN CASE WHEN v.Dt < pFromDt::date THEN v.Dr - v.Cr ELSE 0 END
                         WHEN 1 THEN CASE WHEN v.Dt BETWEEN pFromDt::date AND pToDt::date THEN v.Dr ELSE 0 END
                         ELSE CASE WHEN v.Dt BETWEEN pFromDt::date AND pToDt::date THEN v.Cr ELSE 0 END END)
    FROM Voucher v
    WHERE v.AcMastId = pAcMastId AND v.R = 0
      AND (pLocId = '#ALL' OR v.LocId = pLocId) AND (pSecId = '#ALL' OR v.SecId = pSecId) $$;

-- The stored procedure getTrialBalance: each live account's balance as on tDate, on its debit
-- or credit side.
CREATE FUNCTION getTrialBalance("tDate" timestamp, "yearStart" timestamp, "locId" varchar, "secId" varchar)
RETURNS TABLE (AcMastId varchar, Account varchar, Dr numeric, Cr numeric)
LANGUAGE sql STABLE AS $$
    SELECT b.AcMastId, b.Account, GREATEST(b.Balance, 0), GREATEST(-b.Balance, 0)
    FROM (SELECT a.AcMastId, a.Account, dbo.AcClBal(a.AcMastId, "tDate"::date::text, "yearStart"::date::text, "locId", "secId") AS Balance
          FROM Account a WHERE a.R = 0) b
    WHERE b.Balance <> 0
    ORDER BY b.AcMastId $$;
