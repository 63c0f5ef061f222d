-- Schema of caldaro_db (SQLite): the SQLite EF6 provider creates no tables, so the caller runs
-- this file once before first use. Names and columns are EF6's defaults for the models.
CREATE TABLE IF NOT EXISTS "CheckRecords" (
    "Id" INTEGER NOT NULL PRIMARY KEY,
    "Code" nvarchar(200) NOT NULL,
    "LeakRate" nvarchar(100) NOT NULL,
    "OkLeakRate" nvarchar(100) NOT NULL,
    "LeakCheckPressure" nvarchar(100) NOT NULL,
    "Result" nvarchar(100) NOT NULL,
    "DetectorAccount" nvarchar(100) NULL,
    "DetectorName" nvarchar(100) NULL,
    "DeviceName" nvarchar(100) NULL,
    "PlotDataEntry" nvarchar(100) NULL,
    "Time" bigint NOT NULL
);

CREATE TABLE IF NOT EXISTS "Users" (
    "Id" INTEGER NOT NULL PRIMARY KEY,
    "Account" nvarchar(100) NOT NULL,
    "UserName" nvarchar(100) NOT NULL,
    "Password" nvarchar(20) NOT NULL,
    "Authority" int NOT NULL,
    "Enable" bit NOT NULL,
    "LastUpdateTime" bigint NOT NULL,
    "CreateTime" bigint NOT NULL
);

CREATE TABLE IF NOT EXISTS "DeviceConfigurations" (
    "Id" INTEGER NOT NULL PRIMARY KEY,
    "DeviceName" nvarchar(20) NOT NULL,
    "Protocol" int NOT NULL,
    "SerialPortNo" nvarchar(20) NOT NULL,
    "BaudRate" int NOT NULL,
    "DataBit" int NOT NULL,
    "Parity" int NOT NULL,
    "StopBit" int NOT NULL,
    "Enable" bit NOT NULL,
    "LastUpdateTime" bigint NOT NULL,
    "CreateTime" bigint NOT NULL
);
