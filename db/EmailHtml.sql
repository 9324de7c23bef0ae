-- EmailHtml (connection strings CLOUD2, MappedEmails, EmailCon): mail data and the AI settings.
-- Procedure parameters carry the names the C# passes; columns are always qualified by a table alias.

-- AI extraction (`processtds`): the prompt, model key and source for each kind of document.
CREATE TABLE AIPrompts (
    Type VARCHAR(50) NOT NULL PRIMARY KEY,
    AiPrompt TEXT NOT NULL,
    AIKey VARCHAR(200) NOT NULL,
    AISource VARCHAR(50) NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetPrompt(IN Type VARCHAR(50))
BEGIN
    SELECT p.AiPrompt, p.AIKey, p.AISource FROM AIPrompts p WHERE p.Type = Type;
END //

DELIMITER ;
