using System;

namespace Lantero.CodeSummarizer.CodeParsers
{
	public class StatementInfo
	{
		public StatementInfo parent;
		public CMCodeElement theCodeElement = new CMCodeElement();
		public eDeclaration declaration;
		public bool inFunction;
		public bool firstTokenParsed;

		public StatementInfo(CMLanguageType lang, StatementInfo parentStatement, CodeParser parser)
		{
			parent = parentStatement;
		}

		public void NextToken() { throw new NotImplementedException("Statement parser: StatementInfo builds the map's element tree and tags"); }
		public TokenInfo GetActiveToken() { throw new NotImplementedException("Statement parser: StatementInfo builds the map's element tree and tags"); }
		public TokenInfo PrevToken(int n) { throw new NotImplementedException("Statement parser: StatementInfo builds the map's element tree and tags"); }
		public void AdvanceToken() { throw new NotImplementedException("Statement parser: StatementInfo builds the map's element tree and tags"); }
		public void SetToken(eTokenType type) { throw new NotImplementedException("Statement parser: StatementInfo builds the map's element tree and tags"); }
		public void AddContext(TokenInfo token) { throw new NotImplementedException("Statement parser: StatementInfo builds the map's element tree and tags"); }
		public void TagCheck() { throw new NotImplementedException("Statement parser: StatementInfo builds the map's element tree and tags"); }
		public bool CheckStatementEnd() { throw new NotImplementedException("Statement parser: StatementInfo builds the map's element tree and tags"); }
		public void CPPEndStatement() { throw new NotImplementedException("Statement parser: StatementInfo builds the map's element tree and tags"); }
		public bool IsContextualStatement() { throw new NotImplementedException("Statement parser: StatementInfo builds the map's element tree and tags"); }
		public bool IsSpecialContextualStatement() { throw new NotImplementedException("Statement parser: StatementInfo builds the map's element tree and tags"); }
	}
}
