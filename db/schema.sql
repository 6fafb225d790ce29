-- 通常使うプリンターの設定 (Set_DefPrint) とメニューマスター (LParam.GetMasterParam)
create table if not exists T_PRINTERINFO (
  TERMNAME varchar(64), PNAME varchar(128), DEFPRINT varchar(8), SOURCENAME varchar(64), PAPERNAME varchar(64),
  LANDSCAPE varchar(8), PORTNAME varchar(64), DUPLEX varchar(8), DRIVERNAME varchar(128), STATUS varchar(32));
create table if not exists T_MENU (
  NO int primary key, text varchar(64), title varchar(64), Prg varchar(256), Param varchar(256), Clipboard varchar(256),
  options varchar(256), ParamOP varchar(1), OTHERUSER varchar(8), pexit varchar(8), cert varchar(8), tabdup varchar(8),
  inform varchar(8), inloop varchar(8), tooltip varchar(256), hidemain varchar(1), method varchar(256), class varchar(256),
  wstate varchar(8), wtitle varchar(256), menutitle varchar(256), menuprg varchar(256), menuparam varchar(256), enable varchar(64));
