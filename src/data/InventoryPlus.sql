-- Template company database of InventoryPlus (SQLite). The program copies data\InventoryPlus.ini,
-- built from this file with: sqlite3 InventoryPlus.ini < InventoryPlus.sql
-- Dates are ISO text ('yyyy-MM-dd' or 'yyyy-MM-dd HH:mm:ss') in DATE/DATETIME columns, so that
-- System.Data.SQLite reads them as DateTime; amounts and quantities are NUMERIC (read as decimal),
-- flags BOOLEAN (0/1).

CREATE TABLE company (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    name TEXT,
    phone TEXT,
    email TEXT,
    Period DATE NOT NULL,
    last_date_of_entry DATETIME,
    IsStartupCompany BOOLEAN,
    hide_Company BOOLEAN,
    company_meta TEXT,
    application_vershion TEXT
);

CREATE TABLE defaults (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    receiptno INTEGER NOT NULL DEFAULT 1,
    paymentno INTEGER NOT NULL DEFAULT 1,
    adjno INTEGER NOT NULL DEFAULT 1,
    salesbill_no INTEGER NOT NULL DEFAULT 0,
    creditbill_no INTEGER NOT NULL DEFAULT 0,
    cashaccount_head INTEGER,
    roundamt_head INTEGER,
    addother_head INTEGER,
    bank_chrg_head INTEGER,
    creditcard_head INTEGER,
    barcode_enabled BOOLEAN,
    show_stock_warning BOOLEAN,
    salesbillprint BOOLEAN,
    billprintpreview BOOLEAN,
    vraprintpreview BOOLEAN,
    bill_printer_name TEXT,
    netamontdecimalround INTEGER NOT NULL DEFAULT 0,
    capitalob NUMERIC,
    pandlamount NUMERIC,
    stock_ob NUMERIC,
    stock_cb NUMERIC
);

CREATE TABLE Backup_details (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    backupdir TEXT,
    Frequency REAL,
    lst_bkp_date DATETIME,
    lst_compac_date DATETIME,
    autobackup BOOLEAN,
    backupfile TEXT,
    compresebackup BOOLEAN
);

CREATE TABLE Users (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Username TEXT,
    Password TEXT,
    Email TEXT,
    LocalCulture TEXT,
    modifiedBy INTEGER,
    modifiedOn DATETIME,
    IsDeleted BOOLEAN NOT NULL DEFAULT 0,
    Last_login_date DATETIME
);

CREATE TABLE UsersRole (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    UsersId INTEGER NOT NULL,
    Role TEXT
);

CREATE TABLE Heads_groups (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Group_Name TEXT
);

CREATE TABLE Heads (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    head TEXT,
    name TEXT,
    Group_Id INTEGER,
    COA_Type INTEGER,
    interstate_party BOOLEAN,
    ob NUMERIC,
    obtype TEXT,
    address1 TEXT,
    address2 TEXT,
    address3 TEXT,
    phone TEXT,
    Email TEXT,
    modifiedBy INTEGER,
    modifiedOn DATETIME
);

CREATE TABLE Item_groups (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    group_name TEXT,
    stock_type INTEGER,
    show_expiredt BOOLEAN,
    show_batchno BOOLEAN,
    purchase_Head_Id INTEGER,
    purchaseReturn_Head_Id INTEGER,
    sales_Head_Id INTEGER,
    SalesReturn_Head_Id INTEGER
);

CREATE TABLE unit_type (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    type TEXT,
    decimal_part INTEGER
);

CREATE TABLE Items (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    name TEXT,
    alias TEXT,
    barcode TEXT,
    gpname TEXT,
    unit TEXT,
    purchase_unit NUMERIC,
    selling_rate NUMERIC,
    mrp NUMERIC,
    vat NUMERIC,
    vat_head_Id INTEGER,
    discount NUMERIC,
    mrp_discount NUMERIC,
    reorder_level NUMERIC,
    rack_no TEXT,
    modifiedBy INTEGER,
    modifiedOn DATETIME
);

CREATE TABLE Sales_QuickLink (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Item_Id INTEGER,
    src TEXT,
    text TEXT
);

CREATE TABLE Purchase_header (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Head_Id INTEGER,
    bill_no TEXT,
    bill_dt DATETIME,
    type TEXT,
    particular TEXT,
    net_amount NUMERIC,
    cash NUMERIC,
    modifiedBy INTEGER,
    modifiedOn DATETIME
);

CREATE TABLE Purchase_invoice (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Item_Id INTEGER,
    Head_Id INTEGER,
    bill_no TEXT,
    bill_dt DATETIME,
    type TEXT,
    barcode TEXT,
    batch_no TEXT,
    batch_dt DATE,
    expire_dt DATE,
    mrp NUMERIC,
    rate NUMERIC,
    lc NUMERIC,
    qty NUMERIC,
    vat_per NUMERIC,
    amount NUMERIC,
    vat_amt NUMERIC
);

CREATE TABLE Sales_header (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    bill_no INTEGER,
    bill_dt DATETIME,
    ref_no TEXT,
    Head_Id INTEGER,
    cheque_amt NUMERIC,
    cash_amt NUMERIC,
    bank_other_amt NUMERIC,
    creditcard_amt NUMERIC,
    rounded_amt NUMERIC,
    net_amount NUMERIC,
    type TEXT,
    modifiedBy INTEGER,
    modifiedOn DATETIME
);

CREATE TABLE Sales_invoice (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Item_Id INTEGER,
    bill_no INTEGER,
    bill_dt DATETIME,
    mrp NUMERIC,
    qty NUMERIC,
    rate NUMERIC,
    type TEXT,
    batch_no TEXT,
    batch_dt DATE,
    vat_per NUMERIC,
    vat_amt NUMERIC,
    discount NUMERIC,
    purchase_no TEXT,
    purchase_dt DATE
);

CREATE TABLE Sales_address (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    bill_no INTEGER,
    bill_dt DATETIME,
    type TEXT,
    Head_Id INTEGER,
    Name TEXT,
    Address1 TEXT,
    Address2 TEXT,
    Address3 TEXT,
    phone TEXT,
    Email TEXT
);

CREATE TABLE cashbook (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    date DATE,
    particular TEXT,
    credit NUMERIC,
    debit NUMERIC,
    Head_Id INTEGER,
    vrano TEXT,
    vratype TEXT,
    modifiedBy INTEGER,
    modifiedOn DATETIME
);

-- Account groups; the program compares Heads.Group_Id with these ids (Utility.cs and others).
INSERT INTO Heads_groups (Id, Group_Name) VALUES (5, 'Sales Accounts');
INSERT INTO Heads_groups (Id, Group_Name) VALUES (6, 'Purchase Accounts');
INSERT INTO Heads_groups (Id, Group_Name) VALUES (11, 'Indirect Expenses');
INSERT INTO Heads_groups (Id, Group_Name) VALUES (14, 'Indirect Incomes');
INSERT INTO Heads_groups (Id, Group_Name) VALUES (19, 'Bank Accounts');
INSERT INTO Heads_groups (Id, Group_Name) VALUES (20, 'Cash-in-hand');
INSERT INTO Heads_groups (Id, Group_Name) VALUES (42, 'Duties & Taxes');
INSERT INTO Heads_groups (Id, Group_Name) VALUES (43, 'Sundry Debtors');
INSERT INTO Heads_groups (Id, Group_Name) VALUES (44, 'Sundry Creditors');

-- Ledgers: Id 1 is the cash customer of the sales page (Group_Id 20 lists it there).
INSERT INTO Heads (Id, head, name, Group_Id, COA_Type, interstate_party, ob, obtype) VALUES (1, 'Cash', 'Cash', 20, NULL, 0, 0, 'CR');
INSERT INTO Heads (Id, head, name, Group_Id, COA_Type, interstate_party, ob, obtype) VALUES (2, 'Purchase', 'Purchase', 6, NULL, 0, 0, 'CR');
INSERT INTO Heads (Id, head, name, Group_Id, COA_Type, interstate_party, ob, obtype) VALUES (3, 'Sales', 'Sales', 5, NULL, 0, 0, 'CR');
INSERT INTO Heads (Id, head, name, Group_Id, COA_Type, interstate_party, ob, obtype) VALUES (4, 'VAT', 'VAT', 42, 42, 0, 0, 'CR');
INSERT INTO Heads (Id, head, name, Group_Id, COA_Type, interstate_party, ob, obtype) VALUES (5, 'Round Off', 'Round Off', 14, NULL, 0, 0, 'CR');
INSERT INTO Heads (Id, head, name, Group_Id, COA_Type, interstate_party, ob, obtype) VALUES (6, 'Other Charges', 'Other Charges', 14, NULL, 0, 0, 'CR');
INSERT INTO Heads (Id, head, name, Group_Id, COA_Type, interstate_party, ob, obtype) VALUES (7, 'Bank', 'Bank', 19, NULL, 0, 0, 'CR');
INSERT INTO Heads (Id, head, name, Group_Id, COA_Type, interstate_party, ob, obtype) VALUES (8, 'Credit Card', 'Credit Card', 19, NULL, 0, 0, 'CR');

INSERT INTO company (Id, name, phone, email, Period, last_date_of_entry, IsStartupCompany, hide_Company, company_meta, application_vershion)
VALUES (1, 'My Company', '', '', '2026-04-01', '2026-04-01 00:00:00', 0, 0, NULL, '1.0.0.0');

-- Next receipt/payment/journal numbers are 1; salesbill_no/creditbill_no hold the last bill
-- number, so the first bill is 1 (as the financial-year wizard resets them).
INSERT INTO defaults (Id, receiptno, paymentno, adjno, salesbill_no, creditbill_no, cashaccount_head, roundamt_head, addother_head,
    bank_chrg_head, creditcard_head, barcode_enabled, show_stock_warning, salesbillprint, billprintpreview, vraprintpreview,
    bill_printer_name, netamontdecimalround, capitalob, pandlamount, stock_ob, stock_cb)
VALUES (1, 1, 1, 1, 0, 0, 1, 5, 6, 7, 8, 0, 1, 0, 1, 1, '', 0, 0, 0, 0, 0);

INSERT INTO Backup_details (Id, backupdir, Frequency, lst_bkp_date, lst_compac_date, autobackup, backupfile, compresebackup)
VALUES (1, '', 1, NULL, NULL, 0, 'Long Date with .bkp extension', 0);

INSERT INTO Item_groups (Id, group_name, stock_type, show_expiredt, show_batchno, purchase_Head_Id, purchaseReturn_Head_Id, sales_Head_Id, SalesReturn_Head_Id)
VALUES (1, 'General', 1, 0, 0, 2, 2, 3, 3);

INSERT INTO unit_type (Id, type, decimal_part) VALUES (1, 'Nos', 0);

-- User 1, the administrator (cannot be changed or deleted in the users window). Passwords are
-- kept and compared as typed: the password is admin.
INSERT INTO Users (Id, Username, Password, Email, LocalCulture, modifiedBy, modifiedOn, IsDeleted, Last_login_date)
VALUES (1, 'admin', 'admin', '', 'en-US', 1, '2026-04-01 00:00:00', 0, NULL);

-- The Administrator role passes every Utility.GrantAccess check.
INSERT INTO UsersRole (Id, UsersId, Role) VALUES (1, 1, 'Administrator');
