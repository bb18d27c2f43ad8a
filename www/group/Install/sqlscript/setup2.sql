insert into [Lorvobex_Groups]([GroupName],[TopicLimit],[PostLimit],[GroupIcon],[GroupTags],[GroupIntro],[ViewCount],[TopicCount],[PostCount],[UserCount],[IsElite],[AddTime],[UpdateTime],[Keywords],[Description]) values(N'测试小组',1,1,'',N'{1},{2}',N'这是安装时创建的测试小组，可在后台修改或删除。',0,2,2,1,1,getdate(),getdate(),N'测试小组',N'玩转点点通社区的测试小组');
update [Lorvobex_Users] set [GroupCount]=1 where [UserID]=1;
