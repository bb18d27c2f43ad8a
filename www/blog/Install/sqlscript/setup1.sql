create table [Lorvobex_Users] (
  [UserID] int IDENTITY(1,1) PRIMARY KEY,
  [IsLocked] int NOT NULL DEFAULT 0,
  [UserType] int NOT NULL DEFAULT 0,
  [UserName] nvarchar(100) NOT NULL DEFAULT '',
  [NickName] nvarchar(50) NOT NULL DEFAULT '',
  [UserPass] nvarchar(50) NOT NULL DEFAULT '',
  [UserFace] nvarchar(200) NOT NULL DEFAULT '',
  [UserSign] ntext NULL,
  [AddTime] datetime NULL,
  [LoginIP] nvarchar(50) NOT NULL DEFAULT '',
  [LoginTime] datetime NULL,
  [PostCount] int NOT NULL DEFAULT 0,
  [ViewCount] int NOT NULL DEFAULT 0,
  [IsExpert] int NOT NULL DEFAULT 0,
  [VisitDir] nvarchar(200) NOT NULL DEFAULT '',
  [VisitUrl] nvarchar(200) NOT NULL DEFAULT ''
);
create table [Lorvobex_UFails] (
  [UserName] nvarchar(100) NOT NULL DEFAULT '',
  [LoginIP] nvarchar(50) NOT NULL DEFAULT '',
  [LoginTime] datetime NULL,
  [FailNum] int NOT NULL DEFAULT 0
);
create table [Lorvobex_Categorys] (
  [CategoryID] int IDENTITY(1,1) PRIMARY KEY,
  [IsOnTop] int NOT NULL DEFAULT 0,
  [OrderID] int NOT NULL DEFAULT 0,
  [CategoryName] nvarchar(80) NOT NULL DEFAULT '',
  [CategoryDir] nvarchar(80) NOT NULL DEFAULT '',
  [CategoryIntro] nvarchar(200) NOT NULL DEFAULT '',
  [PostCount] int NOT NULL DEFAULT 0,
  [Keywords] nvarchar(100) NOT NULL DEFAULT '',
  [Description] nvarchar(200) NOT NULL DEFAULT '',
  [VisitUrl] nvarchar(200) NOT NULL DEFAULT ''
);
create table [Lorvobex_Posts] (
  [PostID] int IDENTITY(1,1) PRIMARY KEY,
  [IsAudit] int NOT NULL DEFAULT 0,
  [CategoryID] int NOT NULL DEFAULT 0,
  [UserID] int NOT NULL DEFAULT 0,
  [Title] nvarchar(80) NOT NULL DEFAULT '',
  [Intro] nvarchar(800) NOT NULL DEFAULT '',
  [Content] ntext NULL,
  [IsComment] int NOT NULL DEFAULT 1,
  [IsTop] int NOT NULL DEFAULT 0,
  [IsElite] int NOT NULL DEFAULT 0,
  [ViewCount] int NOT NULL DEFAULT 0,
  [CommentCount] int NOT NULL DEFAULT 0,
  [Keywords] nvarchar(200) NOT NULL DEFAULT '',
  [Description] nvarchar(200) NOT NULL DEFAULT '',
  [AddIP] nvarchar(50) NOT NULL DEFAULT '',
  [AddTime] datetime NULL,
  [UpdateTime] datetime NULL,
  [IsPic] int NOT NULL DEFAULT 0,
  [PicPath] nvarchar(200) NOT NULL DEFAULT '',
  [VisitFile] nvarchar(80) NOT NULL DEFAULT '',
  [VisitUrl] nvarchar(200) NOT NULL DEFAULT ''
);
create table [Lorvobex_Comments] (
  [CommentID] int IDENTITY(1,1) PRIMARY KEY,
  [IsAudit] int NOT NULL DEFAULT 0,
  [PostID] int NOT NULL DEFAULT 0,
  [Nickname] nvarchar(100) NOT NULL DEFAULT '',
  [Content] nvarchar(1000) NOT NULL DEFAULT '',
  [ReplyContent] nvarchar(1000) NOT NULL DEFAULT '',
  [ReplyTime] datetime NULL,
  [IsElite] int NOT NULL DEFAULT 0,
  [PubIP] nvarchar(50) NOT NULL DEFAULT '',
  [PubTime] datetime NULL
);
create table [Lorvobex_Tags] (
  [TagID] int IDENTITY(1,1) PRIMARY KEY,
  [SortID] int NOT NULL DEFAULT 0,
  [TagIcon] nvarchar(200) NOT NULL DEFAULT '',
  [TagName] nvarchar(50) NOT NULL DEFAULT '',
  [Keywords] nvarchar(100) NOT NULL DEFAULT '',
  [Description] nvarchar(200) NOT NULL DEFAULT '',
  [UseCount] int NOT NULL DEFAULT 0,
  [ViewCount] int NOT NULL DEFAULT 0,
  [LinkUrl] nvarchar(200) NOT NULL DEFAULT '',
  [IsElite] int NOT NULL DEFAULT 0
);
create table [Lorvobex_Labels] (
  [LabelID] int IDENTITY(1,1) PRIMARY KEY,
  [IsSystem] int NOT NULL DEFAULT 0,
  [OrderID] int NOT NULL DEFAULT 0,
  [LabelTitle] nvarchar(100) NOT NULL DEFAULT '',
  [LabelName] nvarchar(50) NOT NULL DEFAULT '',
  [LabelContent] ntext NULL
);
create table [Lorvobex_Attachments] (
  [AttID] int IDENTITY(1,1) PRIMARY KEY,
  [UserID] int NOT NULL DEFAULT 0,
  [PostID] int NOT NULL DEFAULT 0,
  [AttPath] nvarchar(200) NOT NULL DEFAULT '',
  [AttName] nvarchar(200) NOT NULL DEFAULT '',
  [AttSize] int NOT NULL DEFAULT 0,
  [AddTime] datetime NULL
);
insert into [Lorvobex_Categorys]([IsOnTop],[OrderID],[CategoryName],[CategoryDir],[CategoryIntro],[PostCount],[Keywords],[Description],[VisitUrl]) values(1,1,N'默认分类','default',N'未指定分类的文章',0,N'默认分类',N'默认分类','');
insert into [Lorvobex_Labels]([IsSystem],[OrderID],[LabelTitle],[LabelName],[LabelContent]) values(1,1,N'博主简介','about',N'<p>欢迎来到我的博客。</p>');
insert into [Lorvobex_Labels]([IsSystem],[OrderID],[LabelTitle],[LabelName],[LabelContent]) values(1,2,N'页脚版权','footer',N'<p>版权所有，转载请注明出处。</p>');
