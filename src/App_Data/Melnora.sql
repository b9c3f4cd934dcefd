-- Melnora's database: the tables the pages read and write, and the least data a first manager needs
-- to log in (user admin, password admin, kept as its PBKDF2 hash).
CREATE TABLE tblsystems (id int IDENTITY(1,1) PRIMARY KEY, name nvarchar(100), extra nvarchar(50));
CREATE TABLE tblprojects (id int IDENTITY(1,1) PRIMARY KEY, name nvarchar(100), city nvarchar(100), system int);
CREATE TABLE tblarea (id int IDENTITY(1,1) PRIMARY KEY, name nvarchar(100), project int, system int, manager nvarchar(100), extra nvarchar(50), lines int);
CREATE TABLE tblusers (id int IDENTITY(1,1), username nvarchar(50) PRIMARY KEY, password nvarchar(50), namefamily nvarchar(100), telephone nvarchar(50),
    usergroup nvarchar(50), systemaccess nvarchar(50), projectaccess nvarchar(50), areaaccess nvarchar(50), loggeraccess nvarchar(50), enableuser int, statement nvarchar(200));
CREATE TABLE tbllogger (id int IDENTITY(1,1), code nvarchar(50) PRIMARY KEY, model nvarchar(50), connection nvarchar(50), system int, project int, area int,
    operator nvarchar(50), savedate nvarchar(20), tempmin float, tempmax float, dampmin float, dampmax float);
CREATE TABLE tbllogs (LocalDate nvarchar(30), Date nvarchar(8), Time nvarchar(8), Code nvarchar(50), Temp float, Damp float);
CREATE TABLE tblsilomonitor (id int IDENTITY(1,1) PRIMARY KEY, code nvarchar(50), name nvarchar(100), area int, extra nvarchar(200), siloHeight float, siloWidth float,
    roofheight float, groundheight float, bodyHeight float, density float, material nvarchar(100));
CREATE TABLE tblsilolevel (id int IDENTITY(1,1) PRIMARY KEY, code nvarchar(50), totalvolume float, totalweight float, extra nvarchar(50), status nvarchar(50), meansens float,
    sensor1signal int, sensor2signal int, savedate nvarchar(10), savetime nvarchar(8));
CREATE TABLE tblsilo (status nvarchar(10), extra nvarchar(10), started nvarchar(30), LastDate nvarchar(10), LastTime nvarchar(10));
CREATE TABLE tblcommands (id int IDENTITY(1,1) PRIMARY KEY, ishex nvarchar(1), command nvarchar(200), active nvarchar(1));
CREATE INDEX ix_tbllogs_date_time ON tbllogs (Date, Time);

INSERT INTO tblsystems (name, extra) VALUES ('ملنورا', '');
INSERT INTO tblprojects (name, city, system) VALUES ('انبار مرکزی', 'تهران', 1);
INSERT INTO tblarea (name, project, system, manager, extra, lines) VALUES ('سالن یک', 1, 1, 'admin', '', 0);
INSERT INTO tblusers (username, password, namefamily, telephone, usergroup, systemaccess, projectaccess, areaaccess, loggeraccess, enableuser, statement)
    VALUES ('admin', 'pbkdf2$7dLJCA7cySY=$Ay7zyslf6wB+fjCHT8nr3+llUdw=', 'مدیر سامانه', '', 'Manager', '1', 'All', 'All', 'All', 1, '');
