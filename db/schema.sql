-- 通常使うプリンターの設定 (Set_DefPrint) とメニューマスター (LParam.GetMasterParam)
create table if not exists T_PRINTERINFO (TERMNAME text, PNAME text, DEFPRINT text, SOURCENAME text, PAPERNAME text,
  LANDSCAPE text, PORTNAME text, DUPLEX text, DRIVERNAME text, STATUS text);
create table if not exists T_MENU (NO int primary key, text text, title text, Prg text, Param text, Clipboard text,
  options text, ParamOP text, OTHERUSER text, pexit text, cert text, tabdup text, inform text, inloop text, tooltip text,
  hidemain text, method text, class text, wstate text, wtitle text, menutitle text, menuprg text, menuparam text, enable text);
