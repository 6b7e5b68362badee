-- Database kirin_res: the tables and stored queries that DBManger and PDAPrint read and write.
DROP DATABASE IF EXISTS kirin_res;
CREATE DATABASE kirin_res DEFAULT CHARACTER SET utf8mb4;
USE kirin_res;

CREATE TABLE saleday (
  SaleDay_ID INT AUTO_INCREMENT PRIMARY KEY,
  SaleDay_BilleCode VARCHAR(50),
  SaleDay_SaleTime DATETIME,
  SaleDay_UpTime DATETIME,
  SaleDay_ShopCode VARCHAR(50)
);

CREATE TABLE saledaydetaille (
  SaleDayDetaille_ID INT AUTO_INCREMENT PRIMARY KEY,
  SaleDayDetaille_SaleDayID INT,
  SaleDay_BilleCode VARCHAR(50),
  SaleDayDetaille_UpTime DATETIME,
  SaleDayDetaille_ShopCode VARCHAR(50)
);

CREATE TABLE saledaypayment (
  SaleDayPayMent_ID INT AUTO_INCREMENT PRIMARY KEY,
  SaleDayPayMent_SaleDayID INT,
  SaleDay_BilleCode VARCHAR(50),
  SaleDayPayMent_UpTime DATETIME,
  SaleDayPayMent_ShopCode VARCHAR(50)
);

CREATE TABLE receivedpay (
  ReceivedPay_ID INT AUTO_INCREMENT PRIMARY KEY,
  ReceivedPay_Code VARCHAR(50)
);

CREATE TABLE cardclient (
  CardClient_ID INT AUTO_INCREMENT PRIMARY KEY
);

CREATE TABLE cardmoney (
  CardMoney_ID INT AUTO_INCREMENT PRIMARY KEY
);

CREATE TABLE user (
  User_ID INT AUTO_INCREMENT PRIMARY KEY,
  User_Code VARCHAR(20),
  User_Name VARCHAR(50),
  User_Pwd VARCHAR(50)
);

CREATE TABLE hall (
  Hall_ID INT AUTO_INCREMENT PRIMARY KEY,
  Hall_Code VARCHAR(20),
  Hall_Name VARCHAR(50)
);

CREATE TABLE `table` (
  Table_ID INT AUTO_INCREMENT PRIMARY KEY,
  Table_Code VARCHAR(20),
  Table_HallID INT
);

CREATE TABLE emp (
  Emp_ID INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Code VARCHAR(20),
  Emp_Name VARCHAR(50)
);

CREATE TABLE stockclass (
  StockClass_ID INT AUTO_INCREMENT PRIMARY KEY,
  StockClass_Code VARCHAR(20),
  StockClass_Name VARCHAR(50)
);

CREATE TABLE stock (
  Stock_ID INT AUTO_INCREMENT PRIMARY KEY,
  Stock_Code VARCHAR(20),
  Stock_Name VARCHAR(50),
  Stock_SalePrice DOUBLE,
  Stock_Unit VARCHAR(10),
  Stock_StockClassID INT,
  Stock_Pinyin VARCHAR(20)
);

CREATE TABLE deletenote (
  DeleteNote_ID INT AUTO_INCREMENT PRIMARY KEY,
  DeleteNote_Text VARCHAR(100)
);

CREATE TABLE message (
  Message_ID INT AUTO_INCREMENT PRIMARY KEY,
  Message_Msg VARCHAR(100)
);

CREATE TABLE salecommand (
  SaleCommand_ID INT AUTO_INCREMENT PRIMARY KEY,
  SaleCommand_HallID INT,
  SaleCommand_TableID INT,
  SaleCommand_Note VARCHAR(100),
  SaleCommand_PropleCount INT,
  SaleCommand_Status INT,
  SaleCommand_Total DOUBLE,
  SaleCommand_TotalFinal DOUBLE,
  SaleCommand_Discout DOUBLE,
  SaleCommand_TotalQte DOUBLE,
  SaleCommand_ServiceID INT,
  SaleCommand_SaleTime DATETIME
);

CREATE TABLE salecommanddetaille (
  SaleCommandDetaille_ID INT AUTO_INCREMENT PRIMARY KEY,
  SaleCommandDetaille_SaleCommandID INT,
  SaleCommandDetaille_HallID INT,
  SaleCommandDetaille_TableID INT,
  SaleCommandDetaille_StockID INT,
  SaleCommandDetaille_Price DOUBLE,
  SaleCommandDetaille_Qte DOUBLE,
  SaleCommandDetaille_Discout DOUBLE,
  SaleCommandDetaille_Total DOUBLE,
  SaleCommandDetaille_TotalFinal DOUBLE,
  SaleCommandDetaille_CommandDate DATETIME,
  SaleCommandDetaille_Oprator INT,
  SaleCommandDetaille_Service INT,
  SaleCommandDetaille_TicketStatus INT,
  SaleCommandDetaille_Note VARCHAR(100),
  SaleCommandDetaille_DeleteNote VARCHAR(100),
  SaleCommandDetaille_StockStatus INT,
  SaleCommandDetaille_PrintTimes INT
);

DELIMITER //

-- The open command of a table.
CREATE PROCEDURE Salecommand_SelectCommandIDForomHallAndTable(IN p_hall INT, IN p_table INT)
BEGIN
  SELECT SaleCommand_ID, SaleCommand_ServiceID, SaleCommand_Status FROM salecommand
  WHERE SaleCommand_HallID = p_hall AND SaleCommand_TableID = p_table;
END //

-- How many times the command has been sent to the kitchen.
CREATE PROCEDURE Mainform_SelectStockForKitchenPrintTimes(IN p_begin DATETIME, IN p_end DATETIME, IN p_command INT)
BEGIN
  SELECT MAX(SaleCommandDetaille_PrintTimes) AS times FROM salecommanddetaille
  WHERE SaleCommandDetaille_SaleCommandID = p_command;
END //

-- The ticket rows of a command: its lines with the hall, table, waiter and operator. No DATETIME
-- column, so that the ticket's XML loads without MySql.Data's types.
CREATE PROCEDURE Mainform_SelectStockForKitchen(IN p_begin DATETIME, IN p_end DATETIME, IN p_command INT)
BEGIN
  SELECT d.SaleCommandDetaille_SaleCommandID, d.SaleCommandDetaille_StockID, d.SaleCommandDetaille_Qte,
         d.SaleCommandDetaille_Price, d.SaleCommandDetaille_Note, d.SaleCommandDetaille_DeleteNote,
         d.SaleCommandDetaille_TicketStatus, s.Stock_Name, s.Stock_Unit, h.Hall_ID,
         IFNULL(h.Hall_Code, '') AS Hall_Code, IFNULL(h.Hall_Name, '') AS Hall_Name,
         IFNULL(t.Table_Code, '') AS Table_Code, e.Emp_ID, e.Emp_Name, IFNULL(u.User_Name, '') AS User_Name
  FROM salecommanddetaille d
  JOIN salecommand c ON c.SaleCommand_ID = d.SaleCommandDetaille_SaleCommandID
  JOIN stock s ON s.Stock_ID = d.SaleCommandDetaille_StockID
  JOIN hall h ON h.Hall_ID = d.SaleCommandDetaille_HallID
  JOIN `table` t ON t.Table_ID = d.SaleCommandDetaille_TableID
  LEFT JOIN emp e ON e.Emp_ID = c.SaleCommand_ServiceID
  LEFT JOIN user u ON u.User_ID = d.SaleCommandDetaille_Oprator
  WHERE d.SaleCommandDetaille_SaleCommandID = p_command
  ORDER BY d.SaleCommandDetaille_ID;
END //

DELIMITER ;
