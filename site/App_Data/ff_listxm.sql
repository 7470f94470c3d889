-- ff_listxm: the system database (App_Data/ffsys.mdb), made by: sqlite3 App_Data/ffsys.mdb < ff_listxm.sql
-- It defines the tables of the main database (lb=2 tables, lb=3 fields, dfvalue = default rows), the pages
-- (admin_main/admin_list/admin_tree/online_main rows found by bm=mlbm), their fields and toolbar buttons (lb=6),
-- and the menus (lb=1 groups and children by purview; lb=4 menu items).
-- title and TWORD are the first two columns: DbClass.outxls reads dr[0] as caption and dr[1] as column
-- of the Select * rows that admin_main.GridView1_Savedate passes.
CREATE TABLE ff_listxm (
  title varchar(100), tword varchar(50), id integer primary key autoincrement,
  lb int, bh double, bm varchar(50), fbm varchar(255), fbh int,
  datatype int, maxlen int, dfvalue varchar(255), purview varchar(50),
  parameterty int, parameterval text, msgstr varchar(100),
  slt text, MySqlslt text, orderby varchar(50), showty int,
  listxm int, fxm int, upxm int, loadxm int, width varchar(20), xlsmb varchar(100));

-- system row: version 01.00 (admin_about), no registration code, trial not started (dfvalue NULL)
INSERT INTO ff_listxm (lb,bh,title,purview,parameterval) VALUES (0,0,'在线考试系统','000','0100');

-- tables of the main database (lb=2, datatype=1); bm = page code; purview = place in the administrator's menu
INSERT INTO ff_listxm (lb,bh,bm,tword,title,datatype,purview,slt,orderby) VALUES
(2,1,'101','cs_system','系统设置',1,'000001001001','Select * FROM cs_system','xh,id'),
(2,2,'102','cs_admin','用户管理',1,'000001001002','Select * FROM cs_admin','xh,id'),
(2,3,'103','cs_tx','题型设置',1,'000001001003','Select * FROM cs_tx','xh,id'),
(2,4,'104','cs_timer','定时任务',1,'000001001004','Select * FROM cs_timer','xh,id'),
(2,5,'105','cs_online','在线用户',1,'000001001005','Select * FROM cs_online','xh,id'),
(2,6,'201','cs_px','培训项目',1,'000001002001','Select * FROM cs_px','xh,id'),
(2,7,'202','cs_cs','考试项目',1,'000001002002','Select * FROM cs_cs','xh,id'),
(2,8,'211','cs_student','学员',1,'000001002003','Select * FROM cs_student','xh,id'),
(2,9,'212','cs_xy','学员报名',1,'000001002004','Select * FROM cs_xy','xh,id'),
(2,10,'208','cs_dj','答卷',1,'000001002005','Select * FROM cs_dj','xh,id'),
(2,11,'207','cs_tk','题库',1,'000001003001','Select * FROM cs_tk','xh,id'),
(2,12,'203','cs_sj','试卷',1,'000001003002','Select * FROM cs_sj','xh,id'),
(2,13,'206','cs_st','试题',1,'000001003003','Select * FROM cs_st','xh,id'),
(2,14,'205','cs_stjg','试题结构',1,'000001003004','Select * FROM cs_stjg','xh,id'),
(2,15,'204','cs_lx','练习',1,'000001003005','Select * FROM cs_lx','xh,id');

-- pages that are no table: 成绩查询 (admin_main builds its query; grid only; its menu link asks Headertype=0, so that
-- 导出 writes the grid columns ticked in the header), 004 monitor (online_main; tword ff_cj names the grade export,
-- no xlsmb), trees for admin_tree (treesource=2: name,code pairs; 704 gets where csjd=2 from Aonline)
INSERT INTO ff_listxm (lb,bh,bm,tword,title,purview,showty,orderby,parameterty,parameterval,slt,MySqlslt) VALUES
(2,21,'301','cs_xy','成绩查询','000001002006',2,'csbm,xyfz,xyxh',4,'admin_main.aspx?Headertype=0',NULL,NULL),
(2,22,'004','ff_cj','考场监控',NULL,2,'xyfz,xyxh,xh,id',NULL,NULL,NULL,NULL),
(2,30,'702','cs_px','培训项目',NULL,NULL,NULL,NULL,'admin_tree.aspx?treemode=3&treesource=1',
 'Select pxname,bm FROM cs_px order by bm','Select pxname,bm FROM cs_px order by bm'),
(2,31,'701','cs_sj','试卷',NULL,NULL,NULL,NULL,'admin_tree.aspx?treemode=4&treesource=2',
 'Select sjname,bm FROM cs_sj order by bm','Select sjname,bm FROM cs_sj order by bm'),
(2,32,'703','cs_cs','培训/考试项目',NULL,NULL,NULL,NULL,'admin_tree.aspx?treemode=4&treesource=2',
 'Select pxname,cs_px.bm as pxbm,csname,cs_cs.bm as csbm FROM cs_px LEFT JOIN cs_cs on cs_cs.bm like cs_px.bm+''%'' order by cs_px.bm,cs_cs.bm',
 'Select pxname,cs_px.bm as pxbm,csname,cs_cs.bm as csbm FROM cs_px LEFT JOIN cs_cs on cs_cs.bm like CONCAT(cs_px.bm,''%'') order by cs_px.bm,cs_cs.bm'),
(2,33,'704','cs_cs','考试项目',NULL,NULL,NULL,NULL,'admin_tree.aspx?treemode=3&treesource=2',
 'Select pxname,cs_px.bm as pxbm,csname,cs_cs.bm as csbm FROM cs_px INNER JOIN cs_cs on cs_cs.bm like cs_px.bm+''%''',
 'Select pxname,cs_px.bm as pxbm,csname,cs_cs.bm as csbm FROM cs_px STRAIGHT_JOIN cs_cs on cs_cs.bm like CONCAT(cs_px.bm,''%'')');

-- 学员报名 shows the training tree 702 above its grid (parameterty 9: admin_tree with inputtype=1 sets the
-- filter instr(csbm,'<node>')=1 and reloads the page; trainings are added and deleted there, bm 3 characters a level)
UPDATE ff_listxm SET parameterty=9, parameterval='702' WHERE lb=2 AND bm='212';
-- 系统设置 has one row: details only (showty 1)
UPDATE ff_listxm SET showty=1 WHERE lb=2 AND bm='101';

-- fields (lb=3): fbm = page code, bh = order; datatype 3 int, 5 double, 7 datetime, 11 bit, 128 image, 130 text
-- (maxlen 0 = long text); listxm grid, fxm details/export/find, upxm editable, loadxm Excel template/import;
-- parameterty 1 list, 2 tree (parameterval = tree row), 3 picture, 6 text+确定, 7 抽题, 8 date; dfvalue = default rows
INSERT INTO ff_listxm (lb,fbm,bh,tword,title,datatype,maxlen,listxm,fxm,upxm,loadxm,parameterty,parameterval,width,dfvalue) VALUES
-- cs_system (one row)
(3,'101',1,'copypath','备份路径',130,255,1,1,1,1,NULL,NULL,NULL,'[默认]'),
(3,'101',2,'copydate','备份日期',130,20,1,1,1,1,NULL,NULL,NULL,'2000-01-01'),
(3,'101',3,'Timeout','超时(分钟)',3,0,1,1,1,1,NULL,NULL,NULL,'20'),
(3,'101',4,'purview_a','管理员权限',130,255,1,1,1,1,NULL,NULL,NULL,'000001'),
(3,'101',5,'purview_t','教师权限',130,255,1,1,1,1,NULL,NULL,NULL,'000002'),
(3,'101',6,'purview_s','学员权限',130,255,1,1,1,1,NULL,NULL,NULL,'000003'),
(3,'101',7,'Initialpass','初始密码',130,50,0,1,1,1,NULL,NULL,NULL,'123456'),
(3,'101',8,'imgmaxlength','单个文件上限(KB)',3,0,0,1,1,1,NULL,NULL,NULL,'2048'),
(3,'101',9,'imgmaxclength','文件总量上限(KB)',3,0,0,1,1,1,NULL,NULL,NULL,'51200'),
(3,'101',10,'studentpass','学员公用密码',130,50,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'101',11,'adminpass','管理公用密码',130,50,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'101',12,'csip','考场IP段',130,50,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'101',13,'xh','序号',3,0,0,0,0,0,NULL,NULL,NULL,'1'),
-- cs_admin (usersf 1 administrator, 2 teacher); userpass is hashed by initialize
(3,'102',1,'usersf','身份',3,0,1,1,1,1,1,'未定,管理员,教师,学员','60px','1,2'),
(3,'102',2,'usersfh','用户名',130,50,1,1,1,1,6,NULL,NULL,'admin,teacher'),
(3,'102',3,'username','姓名',130,50,1,1,1,1,6,NULL,NULL,'管理员,教师'),
(3,'102',4,'UserPass','密码',130,50,0,1,1,1,NULL,NULL,NULL,'admin,teacher'),
(3,'102',5,'purview','权限',130,255,1,1,1,1,NULL,NULL,NULL,NULL),
(3,'102',6,'userlbm','用户类别',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'102',7,'regtype','注册类型',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'102',8,'newsfh','新用户名',130,50,0,0,0,0,NULL,NULL,NULL,NULL),
(3,'102',9,'p_photo','照片文件',130,100,0,1,1,0,3,NULL,NULL,NULL),
(3,'102',10,'photo','照片',128,0,0,1,1,0,3,NULL,NULL,NULL),
(3,'102',11,'xh','序号',3,0,0,0,0,0,NULL,NULL,NULL,'1,2'),
-- cs_tx (question types; read by bh and by bm, scored by pffabm 001, lbm NULL = the default pfbzm)
(3,'103',1,'bh','题型号',3,0,1,1,1,1,NULL,NULL,NULL,'1,2,3,4,5'),
(3,'103',2,'bm','编码',130,50,1,1,1,1,NULL,NULL,NULL,'1,2,3,4,5'),
(3,'103',3,'txname','题型名称',130,20,1,1,1,1,NULL,NULL,NULL,'单选题,多选题,判断题,填空题,问答题'),
(3,'103',4,'pfbz','每题分值',3,0,1,1,1,1,NULL,NULL,NULL,'2,2,1,2,10'),
(3,'103',5,'pffabm','评分方案',130,10,1,1,1,1,NULL,NULL,NULL,'001,001,001,001,001'),
(3,'103',6,'lbm','评分标准码',130,10,1,1,1,1,NULL,NULL,NULL,NULL),
(3,'103',7,'srows','答题行数',3,0,1,1,1,1,NULL,NULL,NULL,'1,1,1,1,8'),
(3,'103',8,'xh','序号',3,0,0,0,0,0,NULL,NULL,NULL,'1,2,3,4,5'),
-- cs_timer
(3,'104',1,'xmbm','考试项目',130,50,1,1,1,1,1,'Select bm,csname FROM cs_cs',NULL,NULL),
(3,'104',2,'stdate','开始时间',7,0,1,1,1,1,8,NULL,NULL,NULL),
(3,'104',3,'period','时长(分钟)',3,0,1,1,1,1,NULL,NULL,NULL,NULL),
(3,'104',4,'timerty','状态',3,0,1,1,1,1,1,'关闭,等待开考,等待结束,已完成',NULL,NULL),
(3,'104',5,'yn','启用',11,0,1,1,1,1,NULL,NULL,NULL,NULL),
-- cs_online
(3,'105',1,'usersfh','用户名',130,50,1,1,0,0,NULL,NULL,NULL,NULL),
(3,'105',2,'logindate','登录时间',7,0,1,1,0,0,NULL,NULL,NULL,NULL),
(3,'105',3,'ip','IP',130,50,1,1,0,0,NULL,NULL,NULL,NULL),
(3,'105',4,'overdate','退出时间',7,0,1,1,0,0,NULL,NULL,NULL,NULL),
-- cs_px (bm = prefix of its exams' bm)
(3,'201',1,'bm','培训编码',130,50,1,1,1,1,NULL,NULL,'80px',NULL),
(3,'201',2,'pxname','培训名称',130,100,1,1,1,1,NULL,NULL,NULL,NULL),
-- cs_cs (bm first: bjjg reads the exam code from DetailsView1$ctl01)
(3,'202',1,'bm','考试编码',130,50,1,1,1,1,NULL,NULL,'80px',NULL),
(3,'202',2,'csname','考试名称',130,100,1,1,1,1,NULL,NULL,NULL,NULL),
(3,'202',3,'csjbm','考试试卷',130,255,1,1,1,1,2,'701',NULL,NULL),
(3,'202',4,'mcjbm','模拟试卷',130,255,0,1,1,1,2,'701',NULL,NULL),
(3,'202',5,'csjd','考试进度',3,0,1,1,1,1,1,'未设置,准备,进行,结束',NULL,NULL),
(3,'202',6,'dsty','计时方式',3,0,0,1,1,1,1,'不计时,入场计时,开考计时',NULL,NULL),
(3,'202',7,'cslong','考试时长(分钟)',3,0,1,1,1,1,NULL,NULL,NULL,NULL),
(3,'202',8,'cslong_in','迟到限时(分钟)',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'202',9,'cslong_out','交卷限时(分钟)',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'202',10,'bdate','开考时间',7,0,1,1,1,1,8,NULL,NULL,NULL),
(3,'202',11,'edate','结束时间',7,0,0,1,1,1,8,NULL,NULL,NULL),
(3,'202',12,'csdqz','当前抽查组',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'202',13,'csip','考场IP段',130,50,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'202',14,'bjjg','抽题结构',130,255,0,1,1,1,7,NULL,NULL,NULL),
-- cs_sj (paper: question source, structure, scoring)
(3,'203',1,'bm','试卷编码',130,50,1,1,1,1,NULL,NULL,'80px',NULL),
(3,'203',2,'sjname','试卷名称',130,100,1,1,1,1,NULL,NULL,NULL,NULL),
(3,'203',3,'source','题源',3,0,1,1,1,1,1,'题库,试题',NULL,NULL),
(3,'203',4,'stbm','试题编码',130,50,1,1,1,1,NULL,NULL,NULL,NULL),
(3,'203',5,'stjg','试题结构',130,255,1,1,1,1,NULL,NULL,NULL,NULL),
(3,'203',6,'xtjg','选题范围',130,255,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'203',7,'copyyn','允许复制',11,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'203',8,'pffabm','评分方案',130,10,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'203',9,'pfbzm','评分标准码',130,10,0,1,1,1,NULL,NULL,NULL,NULL),
-- cs_lx (bm = exam bm + 3 characters)
(3,'204',1,'bm','练习编码',130,50,1,1,1,1,NULL,NULL,'80px',NULL),
(3,'204',2,'lxname','练习名称',130,100,1,1,1,1,NULL,NULL,NULL,NULL),
(3,'204',3,'lxjbm','练习试卷',130,50,1,1,1,1,1,'Select bm,sjname FROM cs_sj',NULL,NULL),
-- cs_stjg
(3,'205',1,'bm','考试编码',130,50,1,1,1,1,NULL,NULL,'80px',NULL),
(3,'205',2,'bh','结构号',3,0,1,1,1,1,NULL,NULL,'60px',NULL),
(3,'205',3,'stjg','试题结构',130,255,1,1,1,1,NULL,NULL,NULL,NULL),
(3,'205',4,'yn','可选',11,0,1,1,1,1,NULL,NULL,NULL,NULL),
-- cs_tk (question bank)
(3,'207',1,'tlbm','题类',130,50,1,1,1,1,NULL,NULL,'60px',NULL),
(3,'207',2,'tx','题型',3,0,1,1,1,1,1,'Select bm,txname FROM cs_tx','40px',NULL),
(3,'207',3,'题号','题号',3,0,1,1,1,1,NULL,NULL,'40px',NULL),
(3,'207',4,'题干','题干',130,0,1,1,1,1,NULL,NULL,NULL,NULL),
(3,'207',5,'选项','选项',130,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'207',6,'答案','答案',130,255,1,1,1,1,NULL,NULL,'60px',NULL),
(3,'207',7,'参考','参考',130,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'207',8,'计分标准','计分标准',130,255,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'207',9,'审核','审核',11,0,1,1,1,1,NULL,NULL,'40px',NULL),
(3,'207',10,'优先','优先',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'207',11,'难度','难度',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'207',12,'stbm','题库编码',130,50,1,1,1,1,NULL,NULL,'60px',NULL),
(3,'207',13,'bjbm','抽题记录',130,255,0,1,1,0,NULL,NULL,NULL,NULL),
(3,'207',14,'p_picture','图片文件',130,255,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'207',15,'picture','图片',128,0,0,1,1,0,3,NULL,NULL,NULL),
-- cs_st (questions of a paper: stbm = cs_sj.bm, yid = cs_tk.id)
(3,'206',1,'tlbm','题类',130,50,1,1,1,1,NULL,NULL,'60px',NULL),
(3,'206',2,'tx','题型',3,0,1,1,1,1,1,'Select bm,txname FROM cs_tx','40px',NULL),
(3,'206',3,'题号','题号',3,0,1,1,1,1,NULL,NULL,'40px',NULL),
(3,'206',4,'题干','题干',130,0,1,1,1,1,NULL,NULL,NULL,NULL),
(3,'206',5,'选项','选项',130,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'206',6,'答案','答案',130,255,1,1,1,1,NULL,NULL,'60px',NULL),
(3,'206',7,'参考','参考',130,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'206',8,'计分标准','计分标准',130,255,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'206',9,'审核','审核',11,0,1,1,1,1,NULL,NULL,'40px',NULL),
(3,'206',10,'优先','优先',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'206',11,'难度','难度',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'206',12,'stbm','试卷编码',130,50,1,1,1,1,1,'Select bm,sjname FROM cs_sj','60px',NULL),
(3,'206',13,'bjbm','抽题记录',130,255,0,1,1,0,NULL,NULL,NULL,NULL),
(3,'206',14,'yid','题库ID',3,0,0,1,0,0,NULL,NULL,NULL,NULL),
(3,'206',15,'p_picture','图片文件',130,255,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'206',16,'picture','图片',128,0,0,1,1,0,3,NULL,NULL,NULL),
-- cs_student (usersf 3)
(3,'211',1,'usersf','身份',3,0,0,1,1,1,1,'未定,管理员,教师,学员',NULL,NULL),
(3,'211',2,'usersfh','学号',130,50,1,1,1,1,6,NULL,'100px',NULL),
(3,'211',3,'username','姓名',130,50,1,1,1,1,6,NULL,'80px',NULL),
(3,'211',4,'gzdw','工作单位',130,100,1,1,1,1,NULL,NULL,NULL,NULL),
(3,'211',5,'UserPass','密码',130,50,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'211',6,'purview','权限',130,255,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'211',7,'userlbm','用户类别',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'211',8,'regtype','注册类型',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'211',9,'newsfh','新用户名',130,50,0,0,0,0,NULL,NULL,NULL,NULL),
(3,'211',10,'p_photo','照片文件',130,100,0,1,1,0,3,NULL,NULL,NULL),
(3,'211',11,'photo','照片',128,0,0,1,1,0,3,NULL,NULL,NULL),
-- cs_xy (enrolment: csbm = comma list of cs_px/cs_cs codes or *)
(3,'212',1,'usersfh','学号',130,50,1,1,1,1,NULL,NULL,'100px',NULL),
(3,'212',2,'username','姓名',130,50,1,1,1,1,NULL,NULL,'80px',NULL),
(3,'212',3,'csbm','报名项目',130,255,1,1,1,1,2,'703',NULL,NULL),
(3,'212',4,'xyfz','学员分组',3,0,1,1,1,1,NULL,NULL,'60px',NULL),
(3,'212',5,'xyxh','学员序号',3,0,1,1,1,1,NULL,NULL,'60px',NULL),
(3,'212',6,'ccfz','抽查分组',3,0,1,1,1,1,NULL,NULL,'60px',NULL),
(3,'212',7,'stjgbh','结构号',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'212',8,'xyname','学员名称',130,50,0,0,0,0,NULL,NULL,NULL,NULL),
-- cs_dj (answer sheets; ff_mj is made from it by mcjclear)
(3,'208',1,'usersfh','学号',130,50,1,1,1,1,NULL,NULL,'100px',NULL),
(3,'208',2,'username','姓名',130,50,1,1,1,1,NULL,NULL,'80px',NULL),
(3,'208',3,'csbm','考试编码',130,50,1,1,1,1,NULL,NULL,'80px',NULL),
(3,'208',4,'xyfz','学员分组',3,0,1,1,1,1,NULL,NULL,'60px',NULL),
(3,'208',5,'xyxh','学员序号',3,0,1,1,1,1,NULL,NULL,'60px',NULL),
(3,'208',6,'ccfz','抽查分组',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'208',7,'xyid','报名ID',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'208',8,'dttype','答题类型',3,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'208',9,'whrdate','开考时间',7,0,1,1,1,1,8,NULL,NULL,NULL),
(3,'208',10,'jjdate','交卷时间',7,0,1,1,1,1,8,NULL,NULL,NULL),
(3,'208',11,'成绩','成绩',5,0,1,1,1,1,NULL,NULL,'60px',NULL),
(3,'208',12,'答卷IP','答卷IP',130,50,1,1,1,1,NULL,NULL,NULL,NULL),
(3,'208',13,'交卷IP','交卷IP',130,50,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'208',14,'sjbm','试卷编码',130,50,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'208',15,'cccmd','强制交卷',3,0,0,1,1,0,NULL,NULL,NULL,NULL),
(3,'208',16,'cclog','考场记录',130,0,0,1,1,1,NULL,NULL,NULL,NULL),
(3,'208',17,'pflog','评分记录',130,0,0,1,0,0,NULL,NULL,NULL,NULL),
(3,'208',18,'stb','试题',130,0,0,1,0,0,NULL,NULL,NULL,NULL),
(3,'208',19,'答卷','答卷',130,0,0,1,0,1,NULL,NULL,NULL,NULL),
(3,'208',20,'判卷','判卷',130,0,0,1,0,1,NULL,NULL,NULL,NULL),
(3,'208',21,'djname','答卷人',130,50,0,0,0,0,NULL,NULL,NULL,NULL),
-- 301 成绩查询 (cs_xy x cs_px/cs_cs x cs_student, left join cs_dj)
(3,'301',1,'usersfh','学号',130,50,1,1,0,0,NULL,NULL,'100px',NULL),
(3,'301',2,'username','姓名',130,50,1,1,0,0,NULL,NULL,'80px',NULL),
(3,'301',3,'gzdw','工作单位',130,100,1,1,0,0,NULL,NULL,NULL,NULL),
(3,'301',4,'csbm','考试编码',130,50,1,1,0,0,NULL,NULL,'80px',NULL),
(3,'301',5,'xyfz','学员分组',3,0,1,1,0,0,NULL,NULL,'60px',NULL),
(3,'301',6,'xyxh','学员序号',3,0,1,1,0,0,NULL,NULL,'60px',NULL),
(3,'301',7,'成绩','成绩',5,0,1,1,0,0,NULL,NULL,'60px',NULL),
(3,'301',8,'whrdate','开考时间',7,0,1,1,0,0,NULL,NULL,NULL,NULL),
(3,'301',9,'jjdate','交卷时间',7,0,1,1,0,0,NULL,NULL,NULL,NULL),
(3,'301',10,'答卷IP','答卷IP',130,50,1,1,0,0,NULL,NULL,NULL,NULL),
-- 004 考场监控 (online_main: cs_xy x cs_cs x cs_student, left join cs_dj (djid) and cs_online)
(3,'004',1,'id','ID',3,0,0,0,0,0,NULL,NULL,NULL,NULL),
(3,'004',2,'xh','序号',3,0,0,0,0,0,NULL,NULL,NULL,NULL),
(3,'004',3,'usersfh','学号',130,50,1,1,0,0,NULL,NULL,'100px',NULL),
(3,'004',4,'username','姓名',130,50,1,1,0,0,NULL,NULL,'80px',NULL),
(3,'004',5,'gzdw','工作单位',130,100,1,1,0,0,NULL,NULL,NULL,NULL),
(3,'004',6,'csbm','考试编码',130,50,1,1,0,0,NULL,NULL,'80px',NULL),
(3,'004',7,'xyfz','学员分组',3,0,1,1,0,0,NULL,NULL,'60px',NULL),
(3,'004',8,'xyxh','学员序号',3,0,1,1,0,0,NULL,NULL,'60px',NULL),
(3,'004',9,'ccfz','抽查分组',3,0,1,1,0,0,NULL,NULL,'60px',NULL),
(3,'004',10,'djid','答卷ID',3,0,0,0,0,0,NULL,NULL,NULL,NULL),
(3,'004',11,'答卷ip','答卷IP',130,50,1,1,0,0,NULL,NULL,NULL,NULL),
(3,'004',12,'成绩','成绩',5,0,1,1,0,0,NULL,NULL,'60px',NULL),
(3,'004',13,'whrdate','开考时间',7,0,1,1,0,0,NULL,NULL,NULL,NULL),
(3,'004',14,'logindate','登录时间',7,0,1,1,0,0,NULL,NULL,NULL,NULL),
(3,'004',15,'ip','登录IP',130,50,1,1,0,0,NULL,NULL,NULL,NULL);

-- admin_list.exbutton (lb=3, fbh=mlbm): back from 题库选题 without copying
INSERT INTO ff_listxm (lb,fbh,bh,title,parameterval) VALUES
(3,207,1,'返回','top.mainiframe.main_iframe2.style.display=''none'';top.mainiframe.main_iframe1.style.display='''';');

-- toolbar buttons of admin_main (lb=6): parameterty 3 = excommand('<cmd>') posts smty=excmd_<cmd>;
-- 2 = ajaxcmd('<Ajaxsend>','<msgstr>'); 1 = onclick script; showty 1 = only on a record (Edit mode)
INSERT INTO ff_listxm (lb,fbm,bh,title,parameterty,parameterval,msgstr,showty) VALUES
(6,'201',1,'参训学员',3,'px_参训学员',NULL,1),
(6,'201',2,'考试项目',3,'px_考试项目',NULL,1),
(6,'202',1,'准备考试',3,'cs_准备考试',NULL,1),
(6,'202',2,'立即考试',3,'cs_立即考试',NULL,1),
(6,'202',3,'结束考试',3,'cs_结束考试',NULL,1),
(6,'202',4,'参试学员',3,'cs_参试学员',NULL,1),
(6,'203',1,'试卷编辑',3,'sj_试卷编辑',NULL,1),
(6,'206',1,'题库选题',3,'st_题库选题',NULL,NULL),
(6,'211',1,'考试报名',3,'student_考试报名',NULL,1),
(6,'211',2,'导入照片',1,'var d=prompt(''照片所在的服务器文件夹（以/结尾）'',''upload/'');if(d)ajaxcmd(''ff_loadimg_''+d,'''');',NULL,NULL),
(6,'212',1,'更改信息',3,'xy_更改信息',NULL,1),
(6,'208',1,'换机答题',3,'dj_换机答题',NULL,1),
(6,'208',2,'清除答卷',3,'dj_清除答卷',NULL,1),
(6,'104',1,'启动定时',3,'timer_启动定时',NULL,1),
(6,'104',2,'停止定时',3,'timer_停止定时',NULL,1),
(6,'101,102,103,104,105,201,202,203,204,205,206,207,208,211,212,301',21,'筛选',1,
 'location.href=''admin_find.aspx?smty=0&mlbm=''+/mlbm=(\w*)/.exec(location.search)[1];',NULL,NULL),
(6,'101,102,103,104,105,201,202,203,204,205,206,207,208,211,212,301',21.5,'查找',1,
 'var x=new XMLHttpRequest();x.open(''POST'',ff_url(''putparameter''),false);x.setRequestHeader(''Content-Type'',''application/x-www-form-urlencoded'');x.send(new URLSearchParams(new FormData(ff_form())).toString());var m=top.document.getElementById(''msg_iframe'');m.style.visibility=''visible'';m.style.height=''300px'';m.src=''admin/admin_find.aspx?smty=1&mlbm=''+/mlbm=(\w*)/.exec(location.search)[1];',NULL,NULL),
(6,'101,102,103,104,105,201,202,203,204,205,206,207,208,211,212,301',22,'导出',2,'GridView1_Savedate','确定导出吗',NULL),
(6,'101,102,103,104,105,201,202,203,204,205,206,207,208,211,212',23,'模板',2,'GridView1_Outmb','确定导出模板吗',NULL);

-- administrator's menu (admin_left adminty=1): lb=1 groups 000001xxx, children one level deeper
-- (the table pages above carry their own purview; lb=4 rows are menu items only)
INSERT INTO ff_listxm (lb,bh,purview,title,parameterty,parameterval,msgstr) VALUES
(1,1,'000001001','系统管理',NULL,NULL,NULL),
(4,16,'000001001006','文件上传',4,'imgup.aspx',NULL),
(4,17,'000001001007','文件管理',4,'imgemanage.aspx?upfolder=upload',NULL),
(4,18,'000001001008','关于',4,'admin_about.aspx',NULL),
(4,19,'000001001009','注册',4,'admin_register.aspx',NULL),
(1,2,'000001002','考务管理',NULL,NULL,NULL),
(4,22,'000001002007','考场监控',1,'var j=top.document.getElementById(''jkiframe'');j.src=''admin/Aonline.aspx'';j.style.display='''';top.document.getElementById(''mainiframe'').style.display=''none'';return false;',NULL),
(4,23,'000001002008','阅卷',4,'admin_tree.aspx?treemode=3&treesource=2&inputtype=4&treebm=704',NULL),
(1,3,'000001003','题库试卷',NULL,NULL,NULL),
(1,4,'000001004','数据维护',NULL,NULL,NULL),
(4,1,'000001004001','备份数据',2,'ff_datacopy','确定备份数据吗'),
(4,2,'000001004002','整理数据',2,'ff_setup','确定重排全部表的ID和序号吗'),
(4,3,'000001004003','重排ID',2,'ff_setupid','确定重排全部表的ID吗'),
(4,4,'000001004004','重排序号',2,'ff_setupxh','确定重排全部表的序号吗'),
(4,5,'000001004005','答卷关联学员',2,'ff_xyidtodj','确定按学员报名更新答卷吗'),
(4,6,'000001004006','清空模拟答卷',2,'ff_mcjclear','确定清空模拟考试答卷吗'),
(4,7,'000001004007','导出模板',2,'ff_outallmb(0)','确定导出全部表的模板吗'),
(4,8,'000001004008','导出全部数据',2,'ff_outallmb(1)','确定导出全部数据吗'),
(4,9,'000001004009','批量导入',4,'imgup.aspx?smty=1',NULL),
(4,10,'000001004010','导入全部数据',2,'ff_loadall','确定从upload/temp.xls导入全部数据吗'),
(4,11,'000001004011','转到MySQL',2,'ff_toMySql','确定把Access数据复制到MySQL吗'),
(4,12,'000001004012','复制为Access',2,'ff_toOleDb','确定把MySQL数据复制为Access文件吗'),
(4,13,'000001004013','切换数据库',2,'ff_setcon','确定切换数据库类型并重新登录吗'),
(4,14,'000001004014','初始化',2,'ff_initialize','初始化将清除全部数据，确定吗');

-- teacher's menu (admin_left adminty=2): pages are opened by script, since a page row has one menu place
INSERT INTO ff_listxm (lb,bh,purview,title,parameterty,parameterval) VALUES
(1,1,'000002001','阅卷监考',NULL,NULL),
(4,1,'000002001001','阅卷',4,'admin_tree.aspx?treemode=3&treesource=2&inputtype=4&treebm=704'),
(4,2,'000002001002','考场监控',1,'var j=top.document.getElementById(''jkiframe'');j.src=''admin/Aonline.aspx'';j.style.display='''';top.document.getElementById(''mainiframe'').style.display=''none'';return false;'),
(4,3,'000002001003','成绩查询',1,'main_iframe1_ck(0);parent.mainiframe1.location.href=''admin_main.aspx?mlbm=301'';return false;'),
(4,4,'000002001004','答卷',1,'main_iframe1_ck(0);parent.mainiframe1.location.href=''admin_main.aspx?mlbm=208'';return false;'),
(1,2,'000002002','题库试卷',NULL,NULL),
(4,1,'000002002001','题库',1,'main_iframe1_ck(0);parent.mainiframe1.location.href=''admin_main.aspx?mlbm=207'';return false;'),
(4,2,'000002002002','试卷',1,'main_iframe1_ck(0);parent.mainiframe1.location.href=''admin_main.aspx?mlbm=203'';return false;'),
(4,3,'000002002003','试题',1,'main_iframe1_ck(0);parent.mainiframe1.location.href=''admin_main.aspx?mlbm=206'';return false;'),
(4,4,'000002002004','试题结构',1,'main_iframe1_ck(0);parent.mainiframe1.location.href=''admin_main.aspx?mlbm=205'';return false;'),
(4,5,'000002002005','练习',1,'main_iframe1_ck(0);parent.mainiframe1.location.href=''admin_main.aspx?mlbm=204'';return false;'),
(1,3,'000002003','帮助',NULL,NULL),
(4,1,'000002003001','关于',4,'admin_about.aspx');

-- student purviews (cs_system.purview_s 000003 covers all three; stu_djlist_index picks dttype by them,
-- stu_dj_index makes an answer sheet only for 001/002)
INSERT INTO ff_listxm (lb,bh,purview,title,parameterty,parameterval) VALUES
(1,1,'000003','学员',NULL,NULL),
(4,1,'000003001','考试',4,'stu_djlist_index.aspx?dttype=0'),
(4,2,'000003002','模拟考试',4,'stu_djlist_index.aspx?dttype=1'),
(4,3,'000003003','练习',4,'stu_djlist_index.aspx?dttype=3');
