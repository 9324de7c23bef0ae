-- GiftCard (named in the given SQL as GiftCard.dbo.<table>): the gift-card products of the two card vendors.

-- Job: PostDynamic's gift-card view (309/2805, GetGifcards): PINELB's products, or the other vendor's.
CREATE TABLE GiftProducts (
    ProductID VARCHAR(50) NOT NULL PRIMARY KEY, ProductName VARCHAR(200) NULL, MinQty INT NULL, MaxQty INT NULL, ImageURL VARCHAR(500) NULL
);

CREATE TABLE GiftProducts_razorpay (
    ProductID VARCHAR(50) NOT NULL PRIMARY KEY, ProductName VARCHAR(200) NULL, MinQty INT NULL, MaxQty INT NULL, ImageURL VARCHAR(500) NULL
);
